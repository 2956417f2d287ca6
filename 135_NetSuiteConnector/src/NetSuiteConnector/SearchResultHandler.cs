/*
 * Streams a search response through XML element callbacks, builds one PathNode tree per record
 * found under the configured result paths, and turns each finished tree into output rows.
 * ProcessStartElement and ProcessEndElement keep two matching path strings, one in original case
 * and one in lowercase, and use them to decide where a record begins, ends or carries status.
 * OnCharacters adds text to textBuffer, which ProcessEndElement reads and then clears. A record is
 * emitted late: the end of a paging path sets recordComplete, and the next start element, or the
 * step after parsing in StartParsing or CompleteSearch, emits it. Errors caught during callbacks
 * are kept in error and thrown only after parsing ends.
 */
using System;

namespace NetSuiteConnector {
	/// <summary>
	/// Path, paging and status fields are not reset by StartParsing or Initialize, so one instance
	/// carries that state from one parse into the next.
	/// </summary>
	internal class SearchResultHandler : RequestBase, IWsdlHandler {
		private XmlReaderWrapper reader;
		/// <summary>
		/// Gets a fresh PathNode each time a paging path is entered; the code uses the node
		/// returned by records.K() as the record currently being built.
		/// </summary>
		private ItemList2<PathNode> records = null;
		/// <summary>
		/// Lowercase absolute paths compared against currentPathLower; FindParentNode also uses
		/// them as prefixes to find a nested element's position below the record root.
		/// </summary>
		private ItemList2<string> resultPaths = new ItemList2<string>();
		private ItemList2<string> statusPaths = new ItemList2<string>();
		private ItemList2<string> ignoredElements = new ItemList2<string>();
		/// <summary>
		/// Entering one of these paths starts a new record node, and leaving it marks the record
		/// complete; Initialize makes it the same list as resultPaths when it is empty.
		/// </summary>
		private ItemList2<string> pagingPaths = new ItemList2<string>();
		/// <summary>
		/// Each status element adds one node here; LocalName holds its type attribute, default
		/// "WARN", and ProcessEndElement later stores message text on it.
		/// </summary>
		private ItemList2<PathNode> statusNodes = new ItemList2<PathNode>();
		/// <summary>
		/// Maps an attribute name to the value it must have; a result-path element starts a record
		/// only if every entry matches.
		/// </summary>
		private LookupTable<string, string> attributeFilters = null;
		/// <summary>
		/// Schema lookup taken from the matched record's attributes when resolveNamespaces is on;
		/// WriteRawXml follows it down to add type attributes.
		/// </summary>
		private QueryNode currentField = null;
		private PathTracker textBuffer = new PathTracker();
		/// <summary>
		/// A lowercase path whose element's isSuccess attribute is copied onto the current record.
		/// </summary>
		private string lastPath = "";
		private string pendingPath = "";
		/// <summary>
		/// Slash-joined local names from the root, for example "/Envelope/Body"; currentPathLower
		/// holds the same path in lowercase, "/envelope/body".
		/// </summary>
		private string currentPath = "";
		private string currentPathLower = "";
		/// <summary>
		/// The lowercase result path that set inResult; leaving that subtree clears both.
		/// </summary>
		private string matchedPath = "";
		private string searchId = "";
		/// <summary>
		/// Must be lowercase, because the paging leaf names are appended to it and compared with
		/// currentPathLower.
		/// </summary>
		private string resultPathPrefix = "/envelope/body/searchresponse/searchresult/";
		private string elementPrefix = "";
		/// <summary>
		/// Name of a record child whose own children each produce a separate row.
		/// </summary>
		private string splitElementName = "";
		private string aggregateSuffix = "Aggregate";
		private string operationId = "";
		private System.Exception error = null;
		private bool resolveNamespaces = false;
		private bool collectErrors = false;
		private bool recordComplete = false;
		private bool emitRows = false;
		private bool singlePageMode = false;
		private bool inResult = false;
		private bool warningsAsErrors = false;
		private bool emitRawFields = false;
		private bool includeSearchId = true;
		private bool stripPrefixes = false;
		private int totalRecords = 0;
		private int pageSize = 0;
		private int totalPages = 0;
		private int pageIndex = 0;
		private int recordCount = 0;
		/// <summary>
		/// Maximum number of records across all pages; zero or less means no limit.
		/// </summary>
		private int recordLimit = 0;

		/// <summary>
		/// Stores the configuration in aek, reads the warnings-as-errors flag, and applies the
		/// aggregate-suffix setting through ApplyConfig.
		/// </summary>
		public SearchResultHandler(ConfigSource config) {
			this.aek = config;
			this.aek.Pj().Fq(true);
			if (config.nB("sharedkeyindex") != null) {
				this.aek.Pj().Fc((ConnectionStringDictionary)config.nB("sharedkeyindex"));
			}
			// Changed only when the setting is present; a value that cannot be parsed falls back
			// to false.
			if (!NetSuiteConnector.StringUtil.Ot(config.nn("countwarningsaserrors"))) {
				this.warningsAsErrors = NetSuiteConnector.StringUtil.yV(config.nn("countwarningsaserrors"), false);
			}
			if (!NetSuiteConnector.StringUtil.Ot(config.nn(""))) {
				this.stripPrefixes = NetSuiteConnector.StringUtil.yV(config.nn(""), this.stripPrefixes);
			}
			this.ApplyConfig(config.Pm());
		}

		/// <summary>
		/// Parses a whole response string with no attribute filters and with row output on.
		/// </summary>
		public void Start(string xml, ItemList2<string> paths) {
			this.StartParsing(xml, paths, (LookupTable<string, string>)null, true);
		}

		/// <summary>
		/// Sets up incremental parsing: call this first, then WriteChunk for each piece, then
		/// CompleteSearch once the last piece has been written.
		/// </summary>
		public void Initialize(ItemList2<string> paths, LookupTable<string, string> filters, bool emit) {
			this.reader = new XmlReaderWrapper();
			this.reader.y((IWsdlHandler)this);
			this.records = new ItemList2<PathNode>();
			this.emitRows = emit;
			this.resultPaths = paths;
			if (this.pagingPaths.N() == 0) {
				this.pagingPaths = this.resultPaths;
			}
			this.attributeFilters = filters;
			this.reader.y((IWsdlHandler)this);
			this.reader.e(false);
			this.reader.C(false);
			this.reader.kN("CacheContent=False");
		}

		public void WriteChunk(char[] buffer, int offset, int count) {
			this.reader.d(buffer, offset, count);
		}

		/// <summary>
		/// Ends an incremental parse and emits the record that is still pending, because no later
		/// start element will arrive to emit it.
		/// </summary>
		public void CompleteSearch() {
			if (this.recordComplete) {
				// A record is emitted only while the count across pages stays under recordLimit.
				// Example: pageIndex 3, pageSize 100, recordCount 20 gives 220; a limit of 250
				// emits it, a limit of 220 does not. recordCount still increases either way.
				if (this.recordLimit <= 0 || this.recordLimit > (this.pageIndex - 1) * this.pageSize + this.recordCount) {
					this.EmitRecord(this.records.K());
				}
				this.recordCount++;
			}
			// Errors caught during callbacks surface here; any exception that is not a
			// ConnectorException2 is wrapped in one with code "500".
			if (this.error != null) {
				if (this.error is ConnectorException2) {
					throw (ConnectorException2)this.error;
				}
				throw new ConnectorException2("500", NetSuiteConnector.StringUtil.kl(this.error));
			}
			// When the first page of a multi-page search produced no records and a searchId is
			// known, the total page count and searchId go into a MetadataOptions object stored
			// under "pageobj", and the page provider is then called with "2".
			if (this.recordCount == 0 && !this.singlePageMode && this.pageIndex == 1 && this.totalPages > 1 && !NetSuiteConnector.StringUtil.Ot(this.searchId)) {
				PageProvider pageProvider = (PageProvider)this.aek.nB("pageprovider");
				MetadataOptions pageInfo = new MetadataOptions();
				pageInfo.Level = this.totalPages;
				pageInfo.Name = this.searchId;
				StateStore stateStore = (StateStore)this.aek.nB("statestore");
				stateStore.aP("pageobj", (object)pageInfo);
				pageProvider.WS("2");
			}
		}

		/// <summary>
		/// Same setup as Initialize, followed by a parse of the whole string and the same emission
		/// of the last record and error handling as CompleteSearch.
		/// </summary>
		public void StartParsing(string xml, ItemList2<string> paths, LookupTable<string, string> filters, bool emit) {
			this.reader = new XmlReaderWrapper();
			this.reader.y((IWsdlHandler)this);
			this.records = new ItemList2<PathNode>();
			this.emitRows = emit;
			this.resultPaths = paths;
			if (this.pagingPaths.N() == 0) {
				this.pagingPaths = this.resultPaths;
			}
			this.attributeFilters = filters;
			this.reader.y((IWsdlHandler)this);
			this.reader.e(false);
			this.reader.C(false);
			this.reader.kN("CacheContent=False");
			this.reader.kO(xml);
			if (this.recordComplete) {
				if (this.recordLimit <= 0 || this.recordLimit > (this.pageIndex - 1) * this.pageSize + this.recordCount) {
					this.EmitRecord(this.records.K());
				}
				this.recordCount++;
			}
			if (this.error != null) {
				if (this.error is ConnectorException2) {
					throw (ConnectorException2)this.error;
				}
				throw new ConnectorException2("500", NetSuiteConnector.StringUtil.kl(this.error));
			}
		}

		/// <summary>
		/// Writes next-page values only when all four counters are nonzero and, if includeSearchId
		/// is set, a searchId was read. The operation id is written on every call where one is
		/// present.
		/// </summary>
		private void WritePagingInfo() {
			if (this.totalRecords != 0 && this.pageSize != 0 && this.totalPages != 0 && this.pageIndex != 0 && ((this.includeSearchId && !NetSuiteConnector.StringUtil.Ot(this.searchId)) || !this.includeSearchId)) {
				// Normal paging: no limit within the total and pages remain. Example: totalPages
				// 5, pageIndex 2 and no limit writes pageIndex "3".
				if (!(this.recordLimit > 0 && this.recordLimit <= this.totalRecords) && this.totalPages > this.pageIndex) {
					if (this.includeSearchId) {
						this.aek.qY("searchId", this.searchId);
					}
					this.aek.qY("pageIndex", string.Concat((object)(this.pageIndex + 1)));
					this.aek.qY("totalPages", string.Concat((object)this.totalPages));
				} else if (this.recordLimit <= this.totalRecords && this.recordLimit > this.pageIndex * this.pageSize) {
					if (this.includeSearchId) {
						this.aek.qY("searchId", this.searchId);
					}
					this.aek.qY("pageIndex", string.Concat((object)(this.pageIndex + 1)));
					this.aek.qY("totalPages", string.Concat((object)this.totalPages));
				}
			}
			if (!NetSuiteConnector.StringUtil.Ot(this.operationId)) {
				this.aek.qY("operationid", this.operationId);
			}
		}

		/// <summary>
		/// The handler ignores these callbacks; only the start-element, end-element and character
		/// callbacks below drive parsing.
		/// </summary>
		public void OnStartDocument(string data) {
		}

		public void OnEndDocument(string data) {
		}

		public void OnProcessingInstruction(int kind, string data) {
		}

		public void OnStartElementAttributes(string name, string[] attributes) {
		}

		public void OnEndElement(string name) {
		}

		public void OnText(string data) {
		}

		public void OnWhitespace(string data) {
		}

		public void OnAttribute(string name, string value) {
		}

		public void OnNamespaceDeclaration(string prefix, string uri) {
		}

		/// <summary>
		/// Handles one opening tag: emits the previous finished record, extends the paths, starts
		/// or extends the record tree, copies attributes, and opens status nodes.
		/// </summary>
		public void ProcessStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			// The record ended by the previous paging-path close is emitted before this element
			// changes any state, and recordComplete is reset.
			if (this.recordComplete) {
				if (this.recordLimit <= 0 || this.recordLimit > (this.pageIndex - 1) * this.pageSize + this.recordCount) {
					this.EmitRecord(this.records.K());
				}
				this.recordCount++;
				this.recordComplete = false;
			}
			PathNode node = null;
			// Prefixes are dropped, so "ns:record" and "record" produce the same path segment.
			string text = this.GetLocalName(qualifiedName);
			this.currentPath = this.currentPath + "/" + text;
			this.currentPathLower = this.currentPathLower + "/" + text.ToLower();
			// Entering a paging path starts a new record and clears currentField, so the schema
			// lookup starts again for each record.
			if (this.pagingPaths.Contains(this.currentPathLower)) {
				this.records.Add((object)new PathNode());
				this.currentField = null;
			}
			if (!this.inResult) {
				if (this.resultPaths.Contains(this.currentPathLower)) {
					bool flag = true;
					// An empty filter table leaves flag true. For each filter the first attribute
					// whose name matches decides: a missing attribute or a different value sets
					// flag to false and stops the loop.
					if (this.attributeFilters != null) {
						ConnectionStringCursor cursor = this.attributeFilters.J();
						while (cursor.Ea()) {
							string text2 = (string)cursor.EL();
							string text3 = this.attributeFilters.w(text2);
							flag = false;
							int count = this.reader.p();
							for (int i = 0; i < count; i++) {
								string text4 = this.reader.N(i);
								if (TextSlicer.cm(text2, text4)) {
									if (text3.Equals(this.reader.J(i))) {
										flag = true;
									}
									break;
								}
							}
							if (!flag) {
								break;
							}
						}
					}
					if (flag) {
						this.inResult = true;
						this.matchedPath = this.currentPathLower;
						// The matched element becomes the record root; Value holds its prefix, not
						// its text.
						node = this.records.K();
						node.LocalName = text;
						node.Value = this.GetPrefix(qualifiedName);
					}
				} else if (this.lastPath.Equals(this.currentPathLower)) {
					for (int i = 0; i < this.reader.p(); i++) {
						if (this.reader.N(i).Equals("isSuccess") && this.records.K() != null) {
							this.records.K().Attributes.J("issuccess", this.reader.J(i));
							break;
						}
					}
				}
			}
			if (this.inResult) {
				if (node == null) {
					// The parent is found by cutting "/" plus the local name off both paths.
					// Example: "/a/rec/city" with "city" gives "/a/rec".
					node = this.FindParentNode(TextSlicer.l(this.currentPathLower, 0, this.currentPathLower.Length - text.Length - 1), TextSlicer.l(this.currentPath, 0, this.currentPath.Length - text.Length - 1));
					PathNode child = new PathNode();
					child.LocalName = text;
					child.Value = this.GetPrefix(qualifiedName);
					node.Children.Add((object)child);
					node = child;
				}
				int count = this.reader.p();
				if (count > 0) {
					for (int i = 0; i < count; i++) {
						if (!this.reader.O(i).Equals("xmlns")) {
							string text5 = this.reader.N(i);
							string text6 = this.reader.J(i);
							node.Attributes.J(text5, text6);
							// Properties keeps reader.O(i) for each attribute; WriteRawXml puts
							// that value and a colon in front of the attribute name.
							if (this.emitRawFields) {
								node.Properties.J(text5, this.reader.O(i));
							}
							// Uses the part of the value after the first colon, so "p:Name" is
							// looked up as "Name". A failed lookup is ignored, leaving
							// currentField null so the next attribute gets a try.
							if (this.resolveNamespaces && this.currentField == null) {
								try {
									this.currentField = NetSuiteRequest.FindTableByPath(TextSlicer.cD(text6, text6.IndexOf(':') + 1), this.aek.nn("nsversion"), false);
								} catch (System.Exception) {
								}
							}
						}
					}
				}
			}
			// Any path ending in /status/statusdetail counts as a status element. Its type
			// attribute, or "WARN" when there is none, is kept for the message check on close.
			if (this.error == null && ((this.statusPaths.Contains(this.currentPathLower) || this.currentPathLower.EndsWith("/status/statusdetail")) && this.error == null)) {
				PathNode statusNode = new PathNode();
				string text7 = "WARN";
				int count = this.reader.p();
				for (int i = 0; i < count; i++) {
					if (this.reader.N(i).Equals("type")) {
						text7 = this.reader.J(i);
						break;
					}
				}
				statusNode.LocalName = text7;
				this.statusNodes.Add((object)statusNode);
			}
		}

		/// <summary>
		/// Handles one closing tag: stores paging metadata or leaf text, marks records complete,
		/// pops the path, handles status text, and leaves the result subtree when needed.
		/// </summary>
		public void ProcessEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			string text = this.GetLocalName(qualifiedName);
			if (this.error == null) {
				// int.Parse is not guarded, so non-numeric text in these elements throws out of
				// this callback.
				if (this.currentPathLower.Equals(this.resultPathPrefix + "searchid")) {
					this.searchId = this.textBuffer.ToString();
				} else if (this.currentPathLower.Equals(this.resultPathPrefix + "totalrecords")) {
					this.totalRecords = int.Parse(this.textBuffer.ToString());
				} else if (this.currentPathLower.Equals(this.resultPathPrefix + "pagesize")) {
					this.pageSize = int.Parse(this.textBuffer.ToString());
				} else if (this.currentPathLower.Equals(this.resultPathPrefix + "totalpages")) {
					this.totalPages = int.Parse(this.textBuffer.ToString());
				} else if (this.currentPathLower.Equals(this.resultPathPrefix + "pageindex")) {
					this.pageIndex = int.Parse(this.textBuffer.ToString());
				} else if (this.currentPathLower.Equals(this.resultPathPrefix + "operationid")) {
					this.operationId = this.textBuffer.ToString();
				}
				// Leaf text goes on the element's own node; FindParentNode is given the full path,
				// so it walks down to this element, and the text is stored in NamespacePrefix.
				if (this.inResult && this.textBuffer != null && this.textBuffer.f() > 0) {
					PathNode node = this.FindParentNode(this.currentPathLower, this.currentPath);
					node.NamespacePrefix = this.textBuffer.ToString();
				}
				// Emission waits until the next start element or the end of parsing.
				if (this.pagingPaths.Contains(this.currentPathLower)) {
					this.recordComplete = true;
				}
			}
			// The path is popped before the status check, so a message or code child is tested
			// against its parent's path, for example ".../status/statusdetail".
			this.currentPath = TextSlicer.l(this.currentPath, 0, this.currentPath.LastIndexOf('/'));
			this.currentPathLower = TextSlicer.l(this.currentPathLower, 0, this.currentPathLower.LastIndexOf('/'));
			if (this.error == null && ((this.statusPaths.Contains(this.currentPathLower) || this.currentPathLower.EndsWith("/status/statusdetail")) && this.textBuffer.f() > 0 && this.error == null)) {
				// A new node is used when there are no status nodes or when errors are collected;
				// otherwise the node from statusNodes.K() is used.
				PathNode statusNode = (this.statusNodes.N() <= 0 || this.collectErrors) ? new PathNode() : this.statusNodes.K();
				if (text.Equals("message")) {
					statusNode = this.statusNodes.K();
					statusNode.NamespacePrefix = NetSuiteConnector.StringUtil.Od(this.textBuffer.ToString());
				}
				// When collecting, message and code become ErrorMessage and ErrorCode children of
				// the current record, and EmitColumns later turns them into columns.
				if (this.collectErrors) {
					if (text.Equals("message")) {
						statusNode.LocalName = "ErrorMessage";
						statusNode.NamespacePrefix = NetSuiteConnector.StringUtil.Od(this.textBuffer.ToString());
						PathNode record = this.records.K();
						record.Children.Add((object)statusNode);
					} else if (text.Equals("code")) {
						statusNode.LocalName = "ErrorCode";
						statusNode.NamespacePrefix = NetSuiteConnector.StringUtil.Od(this.textBuffer.ToString());
						PathNode record = this.records.K();
						record.Children.Add((object)statusNode);
					}
				} else if (text.Equals("message") && (statusNode.LocalName.Equals("ERROR") || (this.warningsAsErrors && statusNode.LocalName.Equals("WARN")))) {
					this.error = new ConnectorException(NetSuiteConnector.StringUtil.Od(statusNode.NamespacePrefix));
				}
			}
			// Cleared at every close so one element's text never appears in its parent's.
			this.textBuffer.f(0);
			if (this.inResult && !this.currentPathLower.StartsWith(this.matchedPath)) {
				this.matchedPath = "";
				this.inResult = false;
			}
		}

		/// <summary>
		/// Text can arrive in several pieces, so it is appended until the closing tag reads it;
		/// nothing is kept once an error is set.
		/// </summary>
		public void OnCharacters(string data) {
			if (this.error == null && this.textBuffer != null) {
				this.textBuffer.FX(data);
			}
		}

		/// <summary>
		/// Returns the text after the first colon, or the whole name when there is no colon.
		/// </summary>
		private string GetLocalName(string name) {
			if (name.IndexOf(':') != -1) {
				return TextSlicer.cD(name, name.IndexOf(':') + 1);
			}
			return name;
		}

		/// <summary>
		/// Returns the text before the first colon, or "" when there is no colon.
		/// </summary>
		private string GetPrefix(string name) {
			if (name.IndexOf(':') != -1) {
				return TextSlicer.l(name, 0, name.IndexOf(':'));
			}
			return "";
		}

		/// <summary>
		/// Takes the segments of path below the first result path that is a shorter prefix of
		/// lowerPath. From the current record it then follows only the child returned by
		/// Children.K(), one level per segment, while names match. It returns the deepest node
		/// reached. Example: result path "/r/rec" and path "/r/rec/Addr/City" give segments Addr
		/// and City. When no result path matches, the record root is returned.
		/// </summary>
		private PathNode FindParentNode(string lowerPath, string path) {
			string[] array = new string[0];
			int num = this.resultPaths.N();
			for (int i = 0; i < num; i++) {
				string text = this.resultPaths.C(i);
				if (lowerPath.StartsWith(text) && text.Length < lowerPath.Length) {
					text = TextSlicer.cD(path, text.Length + 1);
					array = text.Split(new char[] {
						'/'
					}, StringSplitOptions.RemoveEmptyEntries);
					break;
				}
			}
			PathNode node = null;
			if (this.records.N() > 0) {
				node = this.records.K();
			}
			for (int i = 0; i < array.Length; i++) {
				if (node.Children.N() > 0) {
					PathNode child = node.Children.K();
					if (child.LocalName.Equals(array[i])) {
						node = child;
						continue;
					}
				}
				break;
			}
			PathNode result = node;
			return result;
		}

		/// <summary>
		/// Returns every record tree built so far, in parse order.
		/// </summary>
		public ElementCollection GetResultElements() {
			ElementCollection elements = new ElementCollection(this.records.N());
			foreach (PathNode current in this.records) {
				elements.Add((object)current);
			}
			ElementCollection result = elements;
			return result;
		}

		public void SetStatusPaths(ItemList2<string> paths) {
			this.statusPaths = paths;
		}

		/// <summary>
		/// Call before Initialize or StartParsing; after that, an empty list has already been
		/// replaced by resultPaths.
		/// </summary>
		public void SetPagingPaths(ItemList2<string> paths) {
			this.pagingPaths = paths;
		}

		public void SetCollectErrors(bool value) {
			this.collectErrors = value;
		}

		public void SetSinglePageMode(bool value) {
			this.singlePageMode = value;
		}

		public void SetRecordLimit(int value) {
			this.recordLimit = value;
		}

		/// <summary>
		/// Must be lowercase, because it is compared with currentPathLower.
		/// </summary>
		public void SetResultPathPrefix(string value) {
			this.resultPathPrefix = value;
		}

		public void SetElementPrefix(string value) {
			this.elementPrefix = value;
		}

		public void SetIncludeSearchId(bool value) {
			this.includeSearchId = value;
		}

		public void SetEmitRawFields(bool value) {
			this.emitRawFields = value;
		}

		public void SetResolveNamespaces(bool value) {
			this.resolveNamespaces = value;
		}

		/// <summary>
		/// Turns one record into output in one of three ways. With a split child present, each of
		/// its children gives a row. In single-page mode the whole record becomes one ResponseXML
		/// column. Otherwise it gives one row, unless a split name is set and absent. Exceptions
		/// are stored in error.
		/// </summary>
		private void EmitRecord(PathNode record) {
			if (this.emitRows) {
				try {
					if (this.error == null) {
						int num = -1;
						if (!NetSuiteConnector.StringUtil.Ot(this.splitElementName)) {
							for (int i = 0; i < record.Children.N(); i++) {
								if (record.Children.C(i).LocalName.Equals(this.splitElementName)) {
									num = i;
									break;
								}
							}
						}
						if (num >= 0) {
							PathNode splitNode = record.Children.C(num);
							if (this.currentField != null) {
								this.currentField = NetSuiteRequest.FindChildField(this.currentField, splitNode.LocalName);
							}
							for (int i = 0; i < splitNode.Children.N(); i++) {
								this.EmitRow(record, num, i);
							}
						} else if (this.singlePageMode) {
							PathTracker output = new PathTracker();
							// writeTag follows resolveNamespaces, so without it only the record's
							// children are written; prefixes are always left out and nothing is
							// indented.
							this.WriteRawXml(record, output, "", this.resolveNamespaces, true, false, this.currentField);
							this.AddValue("ResponseXML", output.ToString(), 0);
							this.aek.qY("totalrecords", string.Concat((object)this.totalRecords));
							this.WritePagingInfo();
							this.aek.Pc();
						} else if (NetSuiteConnector.StringUtil.Ot(this.splitElementName)) {
							this.EmitRow(record, -1, -1);
						} else {
							// A record missing its split element is not emitted, and the decrement
							// undoes the count added by the caller, so the record counts toward
							// neither recordLimit nor the empty-first-page check.
							this.recordCount--;
						}
					}
				} catch (System.Exception ex) {
					this.error = ex;
				}
			}
		}

		/// <summary>
		/// Builds one row. Root attributes come first, then each child: ignored children as one
		/// XML-text column, others flattened by EmitColumns. The split child is replaced by its
		/// itemIndex-th item. Totals and paging values end the row.
		/// </summary>
		private void EmitRow(PathNode record, int splitIndex, int itemIndex) {
			ConnectionStringCursor cursor = record.Attributes.J();
			while (cursor.Ea()) {
				string text = (string)cursor.EL();
				text = this.GetLocalName(text);
				string text2 = record.Attributes.w(text);
				// When StringUtil.yW(record.LocalName, "record") holds, attribute columns are
				// named "searchRow_<attr>"; otherwise the record's local name replaces
				// "searchRow".
				if (NetSuiteConnector.StringUtil.yW(record.LocalName, "record")) {
					this.aek.qY("searchRow_" + text, text2);
				} else {
					this.aek.qY(this.GetLocalName(record.LocalName) + "_" + text, text2);
				}
			}
			// Shared by all children of the row, so a repeated element name gets increasing
			// indexes within it.
			LookupTable<string, int> indexes = new LookupTable<string, int>();
			int count = record.Children.N();
			for (int i = 0; i < count; i++) {
				PathNode child = record.Children.C(i);
				if (i == splitIndex) {
					child = child.Children.C(itemIndex);
				}
				// At this level the bare lowercase child name is checked; EmitColumns checks
				// "prefix_child" keys instead.
				if (this.ignoredElements.Contains(child.LocalName.ToLower())) {
					PathTracker output = new PathTracker();
					if (this.emitRawFields) {
						this.WriteRawXml(child, output, "            ", this.resolveNamespaces, this.stripPrefixes, true, (this.currentField != null) ? NetSuiteRequest.FindChildField(this.currentField, child.LocalName) : null);
					} else if (child.LocalName.Equals("customFieldList")) {
						this.WriteAggregateXml(child, output, "", "", new LookupTable<string, int>(), false);
					} else {
						this.WriteFlattenedXml(child, output, "", "", "", new LookupTable<string, int>(), true, this.GetLocalName(child.LocalName));
					}
					this.AddValue(child.LocalName, output.ToString(), 0);
				} else {
					// Columns from the split item are named under splitElementName plus "_" so
					// they stay apart from the record's own children.
					this.EmitColumns(child, new LookupTable<string, string>(), (i == splitIndex) ? (this.splitElementName + "_") : "", indexes);
				}
			}
			this.aek.qY("totalrecords", string.Concat((object)this.totalRecords));
			this.WritePagingInfo();
			this.aek.Pc();
		}

		/// <summary>
		/// Writes node as indented XML text. When writeTag is false only its children are written
		/// and its attributes are skipped. Each child starts on a new line, indented two more
		/// spaces, and field follows the child's schema entry through FindChildField.
		/// </summary>
		private void WriteRawXml(PathNode node, PathTracker output, string indent, bool writeTag, bool omitPrefixes, bool indented, QueryNode field) {
			string text = "";
			if (node.Attributes.u() > 0 && writeTag) {
				ConnectionStringCursor cursor = node.Attributes.J();
				while (cursor.Ea()) {
					string text2 = (string)cursor.EL();
					string text3 = node.Attributes.w(text2);
					string text4 = node.Properties.w(text2);
					string text5 = text;
					text = string.Concat(new string[] {
						text5,
						" ",
						(omitPrefixes || NetSuiteConnector.StringUtil.Ot(text4)) ? "" : (text4 + ":"),
						text2,
						"=\"",
						NetSuiteConnector.StringUtil.Oi(text3),
						"\""
					});
				}
			}
			// An "xsd" schema entry adds a type attribute. Example: Alias "string" gives `
			// xsd:type="string"`, or ` type="string"` when prefixes are omitted.
			if (field != null && field.Owner.Equals("xsd")) {
				string text5 = text;
				text = string.Concat(new string[] {
					text5,
					" ",
					omitPrefixes ? "" : (field.Owner + ":"),
					"type=\"",
					field.Alias,
					"\""
				});
			}
			string text6 = (omitPrefixes || NetSuiteConnector.StringUtil.Ot(node.Value)) ? "" : (node.Value + ":");
			if (writeTag) {
				output.FX(string.Concat(new string[] {
					indented ? indent : "",
					"<",
					text6,
					node.LocalName,
					text,
					">"
				}));
			}
			int num = node.Children.N();
			if (node.Children.N() > 0) {
				for (int i = 0; i < num; i++) {
					output.FX("\r\n");
					PathNode child = node.Children.x(i);
					this.WriteRawXml(child, output, "  " + indent, true, omitPrefixes, indented, (field != null) ? NetSuiteRequest.FindChildField(field, child.LocalName) : null);
				}
				if (indented) {
					output.FX("\r\n");
				}
				if (writeTag) {
					output.FX(string.Concat(new string[] {
						indented ? indent : "",
						"</",
						text6,
						node.LocalName,
						">"
					}));
				}
			} else if (writeTag) {
				// A leaf's text goes right after its opening tag, with no indent, followed by the
				// closing tag.
				output.FX(string.Concat(new string[] {
					NetSuiteConnector.StringUtil.Ot(node.NamespacePrefix) ? "" : NetSuiteConnector.StringUtil.Oi(node.NamespacePrefix),
					"</",
					text6,
					node.LocalName,
					">"
				}));
			}
		}

		/// <summary>
		/// Recursively turns node into columns whose names join capitalized local names with "_".
		/// Example: "addr" under prefix "" gives "Addr", and its child "city" gives "Addr_City".
		/// Attribute columns add "_&lt;attr&gt;". A leaf writes its text, inherited attributes and
		/// own attributes, all at one index.
		/// </summary>
		private void EmitColumns(PathNode node, LookupTable<string, string> inheritedValues, string prefix, LookupTable<string, int> indexes) {
			string text = this.Capitalize(this.GetLocalName(node.LocalName));
			// The index is taken before prefix is extended, so it is keyed on the parent path plus
			// this name.
			int num = this.NextColumnIndex(indexes, prefix, text, true);
			prefix += text;
			// Cloned so the caller's table stays unchanged; parent attributes are repeated on
			// every leaf beneath.
			LookupTable<string, string> parentValues = (LookupTable<string, string>)inheritedValues.Clone();
			LookupTable<string, string> ownValues = new LookupTable<string, string>();
			ConnectionStringCursor cursor = node.Attributes.J();
			while (cursor.Ea()) {
				string text2 = (string)cursor.EL();
				string text3 = node.Attributes.w(text2);
				string text4 = string.Concat(new string[] {
					prefix,
					"_",
					this.GetLocalName(text2)
				});
				ownValues.J(text4, text3);
			}
			if (node.Children.N() == 0) {
				this.AddValue(prefix, node.NamespacePrefix, num);
				cursor = parentValues.J();
				while (cursor.Ea()) {
					string text2 = (string)cursor.EL();
					string text3 = parentValues.w(text2);
					this.AddValue(text2, text3, num);
				}
				cursor = ownValues.J();
				while (cursor.Ea()) {
					string text2 = (string)cursor.EL();
					string text3 = ownValues.w(text2);
					this.AddValue(text2, text3, num);
				}
			} else {
				string text5 = prefix.ToLower();
				int num2 = node.Children.N();
				for (int i = 0; i < num2; i++) {
					PathNode child = node.Children.C(i);
					// Ignored paths are matched as "<lowercase prefix>_<child>", so single nested
					// elements can be kept as XML text.
					if (this.ignoredElements.Contains(text5 + "_" + child.LocalName.ToLower())) {
						PathTracker output = new PathTracker();
						if (this.emitRawFields) {
							this.WriteRawXml(child, output, "            ", this.resolveNamespaces, this.stripPrefixes, true, (this.currentField != null) ? NetSuiteRequest.FindChildField(this.currentField, child.LocalName) : null);
							// Raw mode reserves the next index itself; otherwise one is reserved
							// below only when the key has not been seen.
							this.NextColumnIndex(indexes, prefix, this.Capitalize(child.LocalName), true);
						} else {
							this.WriteAggregateXml(child, output, "", prefix + "_", indexes, true);
						}
						if (!indexes.ContainsKey(prefix + "_" + this.Capitalize(child.LocalName))) {
							this.NextColumnIndex(indexes, prefix, this.Capitalize(child.LocalName), true);
						}
						int index = indexes.w(prefix + "_" + this.Capitalize(child.LocalName));
						this.AddValue(prefix + "_" + child.LocalName, output.ToString(), index);
					} else {
						this.EmitColumns(child, ownValues, prefix + "_", indexes);
						// After a non-leaf child, this node's attributes are written again at this
						// node's own index.
						if (child.Children.N() > 0) {
							cursor = ownValues.J();
							while (cursor.Ea()) {
								string text2 = (string)cursor.EL();
								string text3 = ownValues.w(text2);
								this.AddValue(text2, text3, num);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes node as XML text with capitalized tag and attribute names. A tag whose joined
		/// path is in ignoredElements gets aggregateSuffix appended. Example: "CustomFieldList"
		/// becomes "CustomFieldListAggregate".
		/// </summary>
		private void WriteAggregateXml(PathNode node, PathTracker output, string indent, string path, LookupTable<string, int> indexes, bool isRoot) {
			string text = this.Capitalize(this.GetLocalName(node.LocalName));
			path += text;
			if (this.ignoredElements.Contains(path.ToLower())) {
				text += this.aggregateSuffix;
			}
			ConnectionStringCursor cursor = node.Attributes.J();
			output.FX(indent + "<" + text);
			while (cursor.Ea()) {
				string text2 = (string)cursor.EL();
				string text3 = node.Attributes.w(text2);
				string[] array = new string[5];
				array[0] = " ";
				array[1] = this.Capitalize(text2);
				array[2] = "=\"";
				array[3] = NetSuiteConnector.StringUtil.Oi(text3);
				array[4] = "\"";
				output.FX(string.Concat(array));
			}
			output.FX(">");
			int num = node.Children.N();
			if (num == 0) {
				if (!NetSuiteConnector.StringUtil.Ot(node.NamespacePrefix)) {
					output.FX(NetSuiteConnector.StringUtil.Oi(node.NamespacePrefix));
				}
				output.FX("</" + text + ">");
			} else {
				for (int i = 0; i < num; i++) {
					output.FX("\r\n");
					PathNode child = node.Children.C(i);
					this.WriteAggregateXml(child, output, "  " + indent, path + "_", indexes, false);
				}
				string[] closing = new string[5];
				closing[0] = "\r\n";
				closing[1] = indent;
				closing[2] = "</";
				closing[3] = text;
				closing[4] = ">";
				output.FX(string.Concat(closing));
			}
		}

		/// <summary>
		/// Writes node as flattened XML. Each non-empty attribute becomes
		/// `&lt;columnPrefix_Attr&gt;value&lt;/columnPrefix_Attr&gt;` on its own line. A wrapper
		/// named elementName is opened for Row elements, ignored paths or nodes with text, and each
		/// child is passed on as a Row, an aggregate or a further flattened element.
		/// </summary>
		private void WriteFlattenedXml(PathNode node, PathTracker output, string indent, string path, string columnPrefix, LookupTable<string, int> indexes, bool topLevel, string elementName) {
			path += this.Capitalize(this.GetLocalName(node.LocalName));
			if (!elementName.Equals("Row")) {
				columnPrefix += this.Capitalize(this.GetLocalName(node.LocalName));
			}
			ConnectionStringCursor cursor = node.Attributes.J();
			while (cursor.Ea()) {
				string text = (string)cursor.EL();
				string text2 = node.Attributes.w(text);
				if (!NetSuiteConnector.StringUtil.Ot(text2)) {
					output.FX(string.Concat(new string[] {
						indent,
						"<",
						columnPrefix,
						"_",
						this.Capitalize(text),
						">",
						NetSuiteConnector.StringUtil.Oi(text2),
						"</",
						columnPrefix,
						"_",
						this.Capitalize(text),
						">\r\n"
					}));
				}
			}
			bool flag = false;
			if (elementName.Equals("Row") || this.ignoredElements.Contains(path.ToLower()) || !NetSuiteConnector.StringUtil.Ot(node.NamespacePrefix)) {
				// elementPrefix and "_" come before the wrapper name only at the top level, where
				// path has no underscore yet.
				if (path.IndexOf('_') != -1 || NetSuiteConnector.StringUtil.Ot(this.elementPrefix)) {
					output.FX(indent + "<" + this.Capitalize(elementName) + ">");
				} else {
					output.FX(string.Concat(new string[] {
						indent,
						"<",
						this.elementPrefix,
						"_",
						this.Capitalize(elementName),
						">"
					}));
				}
				flag = true;
			}
			int num = node.Children.N();
			if (num == 0) {
				if (flag) {
					if (!NetSuiteConnector.StringUtil.Ot(node.NamespacePrefix)) {
						output.FX(NetSuiteConnector.StringUtil.Oi(node.NamespacePrefix));
					}
					if (path.IndexOf('_') != -1 || NetSuiteConnector.StringUtil.Ot(this.elementPrefix)) {
						output.FX("</" + this.Capitalize(elementName) + ">");
					} else {
						output.FX("</" + this.elementPrefix + "_" + this.Capitalize(elementName) + ">");
					}
				}
			} else {
				for (int i = 0; i < num; i++) {
					// Row or ignored wrappers without text put each child on its own line two
					// spaces deeper; the indent is restored after each child.
					if ((elementName.Equals("Row") || this.ignoredElements.Contains(path.ToLower())) && NetSuiteConnector.StringUtil.Ot(node.NamespacePrefix)) {
						output.FX("\r\n");
						indent += "  ";
					}
					PathNode child = node.Children.C(i);
					// At the top level, an ignored grandchild path gets its own column and is also
					// written inline.
					if (topLevel && this.ignoredElements.Contains(path.ToLower() + "_" + child.LocalName.ToLower())) {
						PathTracker aggregate = new PathTracker();
						this.WriteAggregateXml(child, aggregate, "", path + "_", indexes, true);
						int index = indexes.w(path + "_" + this.Capitalize(child.LocalName));
						this.AddValue(path + "_" + child.LocalName, aggregate.ToString(), index);
						this.WriteAggregateXml(child, output, indent, path + "_", indexes, false);
					} else if (this.ignoredElements.Contains(path.ToLower())) {
						this.WriteFlattenedXml(child, output, indent, path + "_", columnPrefix, new LookupTable<string, int>(), false, "Row");
					} else if (this.ignoredElements.Contains(path.ToLower() + "_" + child.LocalName.ToLower())) {
						this.WriteAggregateXml(child, output, indent, path + "_", indexes, false);
					} else {
						// The child's element name extends the column prefix. Example: prefix
						// "Foo" and child "bar" give "Foo_Bar".
						this.WriteFlattenedXml(child, output, indent, path + "_", columnPrefix + "_", new LookupTable<string, int>(), false, columnPrefix + "_" + this.Capitalize(this.GetLocalName(child.LocalName)));
					}
					if ((elementName.Equals("Row") || this.ignoredElements.Contains(path.ToLower())) && NetSuiteConnector.StringUtil.Ot(node.NamespacePrefix)) {
						indent = TextSlicer.l(indent, 0, indent.Length - 2);
					}
				}
				if ((elementName.Equals("Row") || this.ignoredElements.Contains(path.ToLower())) && NetSuiteConnector.StringUtil.Ot(node.NamespacePrefix)) {
					if (path.IndexOf('_') != -1 || NetSuiteConnector.StringUtil.Ot(this.elementPrefix)) {
						string[] closing = new string[5];
						closing[0] = "\r\n";
						closing[1] = indent;
						closing[2] = "</";
						closing[3] = this.Capitalize(elementName);
						closing[4] = ">";
						output.FX(string.Concat(closing));
					} else {
						string[] closing = new string[7];
						closing[0] = "\r\n";
						closing[1] = indent;
						closing[2] = "</";
						closing[3] = this.elementPrefix;
						closing[4] = "_";
						closing[5] = this.Capitalize(elementName);
						closing[6] = ">";
						output.FX(string.Concat(closing));
					}
				}
			}
		}

		/// <summary>
		/// Returns the row index for column parent_name and records it. It starts from the parent's
		/// index and goes one above this column's last index when that is higher. Example:
		/// {"Addr":0, "Addr_City":0} with parent "Addr_" and name "City" returns 1, stores
		/// Addr_City=1 and raises "Addr" to 1.
		/// </summary>
		private int NextColumnIndex(LookupTable<string, int> indexes, string parent, string name, bool propagate) {
			int num = 0;
			if (parent.Length > 0) {
				// A trailing underscore is dropped, so "Addr_" and "Addr" name the same parent
				// key.
				if (parent[parent.Length - 1] == '_') {
					parent = TextSlicer.l(parent, 0, parent.Length - 1);
				}
			}
			if (indexes.ContainsKey(parent)) {
				num = indexes.w(parent);
			}
			if (indexes.ContainsKey(parent + "_" + name)) {
				int i = indexes.w(parent + "_" + name) + 1;
				if (i > num) {
					num = i;
				}
			}
			if (!parent.Equals("")) {
				indexes.J(parent + "_" + name, num);
				if (propagate) {
					this.PropagateIndex(indexes, parent, num);
				}
			} else if ((name.Equals("ErrorMessage") || name.Equals("ErrorCode")) && indexes.ContainsKey(name)) {
				num = indexes.w(name) + 1;
				indexes.J(name, num);
			} else {
				indexes.J(name, num);
			}
			int result = num;
			return result;
		}

		/// <summary>
		/// Raises the stored index of key, after first raising its first segment before the first
		/// underscore. Example: "A_B" raises "A" and then "A_B", but not any level in between.
		/// Nothing changes for a key that has not been stored.
		/// </summary>
		private void PropagateIndex(LookupTable<string, int> indexes, string key, int index) {
			if (indexes.ContainsKey(key)) {
				if (key.IndexOf('_') > 0) {
					this.PropagateIndex(indexes, TextSlicer.l(key, 0, key.IndexOf('_')), index);
				}
				int num = indexes.w(key);
				if (index > num) {
					indexes.J(key, index);
				}
			}
		}

		/// <summary>
		/// Columns are cut to the text after the colon and lowercased, for example "Addr_City"
		/// becomes "addr_city". The value passes through StringUtil.Od before aek.aX. Null values
		/// are skipped, and exceptions are stored in error.
		/// </summary>
		private void AddValue(string column, string value, int index) {
			if (this.emitRows) {
				try {
					if (this.error == null && value != null) {
						value = NetSuiteConnector.StringUtil.Od(value);
						column = this.GetLocalName(column).ToLower();
						this.aek.aX(column, value, index);
					}
				} catch (System.Exception ex) {
					this.error = ex;
				}
			}
		}

		/// <summary>
		/// Stored lowercased because every lookup compares lowercase paths; earlier entries are
		/// dropped.
		/// </summary>
		public void SetIgnoredElements(ItemList2<string> elements) {
			this.ignoredElements.Clear();
			int num = elements.N();
			for (int i = 0; i < num; i++) {
				this.ignoredElements.Add((object)elements.C(i).ToLower());
			}
		}

		/// <summary>
		/// Sets the child name whose children EmitRecord turns into separate rows.
		/// </summary>
		public void SearchHelper(string name) {
			this.splitElementName = name;
		}

		/// <summary>
		/// Uppercases the first character, for example "city" becomes "City", except in raw mode,
		/// which keeps original names.
		/// </summary>
		private string Capitalize(string name) {
			if (!this.emitRawFields && name.Length > 0) {
				name = TextSlicer.l(name, 0, 1).ToUpper() + TextSlicer.cD(name, 1);
			}
			return name;
		}

		/// <summary>
		/// Applied only when "useaggregatepostfix" is set: true, or a value that cannot be parsed,
		/// gives "Aggregate", and false gives no suffix.
		/// </summary>
		public void ApplyConfig(SearchRow settings) {
			if (!NetSuiteConnector.StringUtil.Ot(settings.Fa("useaggregatepostfix"))) {
				if (NetSuiteConnector.StringUtil.yV(settings.Fa("useaggregatepostfix"), true)) {
					this.aggregateSuffix = "Aggregate";
				} else {
					this.aggregateSuffix = "";
				}
			}
		}

		/// <summary>
		/// Must be lowercase, because it is compared with currentPathLower.
		/// </summary>
		public void SetLastPath(string path) {
			this.lastPath = path;
		}
	}
}
