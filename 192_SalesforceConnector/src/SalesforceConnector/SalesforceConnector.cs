/*
 * Turns a streamed SOAP query response into result rows, and also holds smaller connector helpers.
 * QueryResultReader gets response text through WriteChars, WriteCharRange or WriteText. Its
 * element callbacks share path, textBuffer, columnName and inElement. OnElementStart opens a row
 * when the path matches pathPrefix and picks a column name for each field. OnStartElement stores
 * the field text, queues finished rows in pendingRows and routes query locators to pageProvider;
 * SendPendingRows later sends the queued rows with mapped headers. The other classes run restore,
 * update, upsert and bulk upload requests, build OAuth URLs, resolve settings, compute a
 * table-driven CRC and parse integers and booleans.
 */
using System;
using System.IO;
using System.Threading;

namespace SalesforceConnector
{
	/// <summary>
	/// Collects records from a parsed response. It builds one ResultList per element matching
	/// pathPrefix and gives each column a stable index through columnIndexes. Call the setters
	/// before writing data, because the callbacks read pathPrefix, trackTypes, fixedValues and the
	/// tag lists on every element.
	/// </summary>
	class QueryResultReader : IRecordSource, IResponseSource, LK
	{
		/// <summary>
		/// Chooses how tagged element content is copied into an extra column. Text joins the raw
		/// values, Json builds through JsonBuilder and Xml builds through xmlCapture; None means no
		/// capture is active.
		/// </summary>
		enum CaptureMode
		{
			None = 0,
			Text = 1,
			Xml = 2,
			Json = 3
		}

		/// <summary>
		/// The parser is configured with fixed options and then Reset runs. context is assigned
		/// first because Reset reads it to find pageProvider and the shared locator list.
		/// </summary>
		public QueryResultReader(IStatementContext statementContext) {
			this.context = statementContext;
			this.parser = new MergeResponseParser();
			this.parser.G(this as LK);
			this.parser.U(false);
			this.parser.p(false);
			this.parser.GU("CacheContent=false");
			this.parser.GU("CheckPendingException=false");
			this.Reset();
		}


		public void SetLogger(ILogger value) { logger = value; }

		public void SetHeaderSpec(string value) { headerSpec = value; }

		public void SetTrackTypes(bool value) { this.trackTypes = value; }

		public void SetSkipLocator(bool value) { this.skipLocator = value; }

		/// <summary>
		/// Sets stripBom, which makes ReceiveSoapBytes remove every SoapRequestBase.ByteOrderMark
		/// character from incoming text.
		/// </summary>
		public void SetStripControlChars(bool value) { stripBom = value; }

		/// <summary>
		/// Sets replaceInvalidChars, which makes ReceiveSoapBytes pass text through ReplaceInvalid
		/// before buffering it.
		/// </summary>
		public void SetDecodeText(bool value) { replaceInvalidChars = value; }

		/// <summary>
		/// recordsOnly is read only in OnStartElement, together with trackTypes and skipRow, when
		/// it decides whether to keep a finished row.
		/// </summary>
		public void SetRecordsOnly(bool value) { recordsOnly = value; }

		/// <summary>
		/// When fixedValues is set, each finished record row takes its non-null values at their
		/// positions, and locators go straight to pageProvider.
		/// </summary>
		public void SetFixedValues(ResultList value) { this.fixedValues = value; }

		/// <summary>
		/// Adopts the given name-to-index map and moves nextColumnIndex past the largest int index
		/// in it, so SetColumn never hands out an index already taken. For example, indexes 0 and 4
		/// make the next new column 5. Values that are not ints are ignored.
		/// </summary>
		public void SetHeaders(PropertyCollection value) {
			this.columnIndexes = value;
			if (value != null) {
				IKeyEnumerator keys = DataUtils.vY(value);
				while (keys.Tw()) {
					object index = value.s(keys.TK());
					if (index is int && (int)index >= this.nextColumnIndex)
						this.nextColumnIndex = (int)index + 1;
				}
			}
		}

		/// <summary>
		/// Drops one trailing slash: StringHelper.J gets 0 and length minus one, so "/a/b/" becomes
		/// "/a/b". The prefix must not be null, because EndsWith is called on it.
		/// </summary>
		public void SetPathPrefix(string prefix) {
			this.pathPrefix = prefix;
			if (this.pathPrefix.EndsWith("/")) {
				int length = this.pathPrefix.Length;
				this.pathPrefix = StringHelper.J(this.pathPrefix, 0, length - 1);
			}
		}

		/// <summary>
		/// Fills typeAliases from comma-separated name=value pairs. Names are lowercased, and a
		/// pair without "=" maps to an empty string, which PushType treats as no alias. Reset
		/// replaces typeAliases, so call this after any Reset.
		/// </summary>
		public void ParseSettings(string settings) {
			string[] pairs = DataUtils.Fg(settings, true, ",");
			foreach (string pair in pairs) {
				string[] parts = DataUtils.Fg(pair, true, "=");
				this.typeAliases.aS(parts[0].ToLower(), (parts.Length > 1) ? parts[1] : "");
			}
		}

		/// <summary>
		/// Included tags are split on ";". Adding them may switch captureEnabled on, and nothing in
		/// this class switches it off again.
		/// </summary>
		public void AddIncludedTags(string tags) {
			AddTags(includedTags, tags);
			if (!captureEnabled && includedTags.NF() > 0)
					captureEnabled = true;
		}

		/// <summary>
		/// A mode equal to "none" (per DataUtils.AM) selects Text capture, and any other value
		/// selects Json. This affects only included tags; excluded tags always capture as Xml.
		/// </summary>
		public void SetEmptyModeDefault(string mode) {
			if (DataUtils.AM(mode, "none"))
				defaultCaptureMode = CaptureMode.Text;
			else
				defaultCaptureMode = CaptureMode.Json;
		}

		/// <summary>
		/// Excluded tags are still captured, in Xml mode, as BeginCapture shows.
		/// </summary>
		public void AddExcludedTags(string tags) {
			AddTags(excludedTags, tags);
			if (!captureEnabled && excludedTags.NF() > 0)
				captureEnabled = true;
		}

		static void AddTags(ItemList<string> list, string tags) {
			string[] items = DataUtils.Fg(tags, true, ";");
			DataUtils.SZ(list, items);
		}

		/// <summary>
		/// Starts a capture for a tag in includedTags (using defaultCaptureMode) or in excludedTags
		/// (using Xml). A tag in both lists uses the included mode, and a tag in neither leaves
		/// captureMode untouched. The capture column is named after columnName, or after the tag
		/// when columnName is null. Each builder is created once and reused after that.
		/// </summary>
		void BeginCapture(string tag) {
			if (includedTags.Contains(tag))
				captureMode = defaultCaptureMode;
			else if (excludedTags.Contains(tag))
				captureMode = CaptureMode.Xml;
			else
				return;
			captureName = columnName != null ? columnName : tag;
			if (captureMode == CaptureMode.Text)
				rawCapture.H(0);
			else if (captureMode == CaptureMode.Json) {
				if (jsonCapture == null)
					jsonCapture = new JsonBuilder();
				else
					jsonCapture.d();
			}
			else {
				if (xmlCapture == null) {
					xmlCapture = new Lp();
					xmlCapture.J(false);
				}
				else
					xmlCapture.s();
			}
		}

		/// <summary>
		/// Adds the closing element's text to the active capture. Xml keeps only non-empty text,
		/// filed under the path relative to captureName, and skips it when captureName is not in
		/// path. Json stores empty text as null under "/json/" plus the tag. Text appends the text
		/// as it is.
		/// </summary>
		void CaptureValue(string tag) {
			if (captureMode == CaptureMode.Xml && !DataUtils.sg(textBuffer.ToString())) {
				int index = path.t(captureName);
				if (index >= 0) {
					string relativePath = StringHelper.L(path, index);
					xmlCapture.t(relativePath, textBuffer.ToString());
				}
			}
			else if (captureMode == CaptureMode.Json)
				jsonCapture.L("/json/" + tag, DataUtils.sg(textBuffer.ToString()) ? null : textBuffer.ToString(), JsonFormat<JsonToken>.C);
			else
				rawCapture.Rb(textBuffer.ToString());
		}

		/// <summary>
		/// Writes the capture into the current row under captureName, storing null instead of an
		/// empty string. It then clears the capture state so the next BeginCapture starts fresh.
		/// </summary>
		void EndCapture() {
			string captured = (captureMode == CaptureMode.Text) ? rawCapture.ToString() : ((captureMode == CaptureMode.Json) ? jsonCapture.ToString() : xmlCapture.ToString());
			SetColumn(currentRow, captureName, (captured.Length == 0) ? null : captured);
			captureMode = CaptureMode.None;
			captureName = null;
		}

		/// <summary>
		/// Asks the context's "query" object whether it pages by itself. A missing object, a wrong
		/// type or any exception counts as false.
		/// </summary>
		bool QueryHandlesPaging() {
			try {
				return (this.context.DZ("query") as OrderSource).f();
			}
			catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// Adds one null for each i from row.m() up to index, then stores value at index. For
		/// example, row.m() of 2 and index 4 adds three nulls.
		/// </summary>
		void SetValue(ResultList row, object value, int index) {
			for (int i = row.m(); i <= index; i++)
				row.Add(null);
			row.H(value, index);
		}

		/// <summary>
		/// The first time a name appears, SetColumn registers it with nextColumnIndex and then
		/// advances the counter, so the name keeps the same position in every later row.
		/// </summary>
		void SetColumn(ResultList row, string name, string value) {
			object existing;
			int index;
			if ((existing = this.columnIndexes.s(name)) == null) {
				index = this.nextColumnIndex++;
				this.columnIndexes.B(name, index);
			}
			else
				index = (int)existing;
			this.SetValue(row, value, index);
		}

		void AddRow(ResultList row) {
			this.pendingRows.Add(row);
		}

		/// <summary>
		/// Turns a spec such as "a=b;c=d" into an alias table and maps columnIndexes through it. An
		/// empty spec still lowercases the string column names.
		/// </summary>
		public PropertyCollection ParseHeaders(string spec) {
			PropertyCollection aliases = new PropertyCollection();
			if (!DataUtils.sg(spec)) {
				string[] pairs = DataUtils.Fg(spec, true, ";");
				foreach (string pair in pairs) {
					string[] parts = DataUtils.Fg(pair, true, "=");
					aliases.B(parts[0], parts[1]);
				}
			}
			PropertyCollection result = this.MapColumnNames(this.columnIndexes, aliases);
			return result;
		}

		/// <summary>
		/// Copies each source entry into mappedColumns and keeps its index value. String keys are
		/// lowercased and renamed when the lowercased key is in aliases, so alias keys only match
		/// when written in lowercase. Other keys are copied unchanged. mappedColumns is a field, so
		/// names mapped in earlier calls stay in it. A null source gives null.
		/// </summary>
		PropertyCollection MapColumnNames(PropertyCollection source, PropertyCollection aliases) {
			PropertyCollection result;
			if (source == null)
				result = null;
			else {
				IKeyEnumerator keys = DataUtils.vY(source);
				while (keys.Tw()) {
					object key = keys.TK();
					object value = source.s(key);
					if (key is string) {
						string lowerKey = (string)key;
						lowerKey = lowerKey.ToLower();
						string name = "";
						if (aliases.ContainsKey(lowerKey))
							name = aliases.s(lowerKey) + "";
						else
							name = lowerKey;
						this.mappedColumns.B(name, value);
					}
					else
						this.mappedColumns.B(key, value);
				}
				result = this.mappedColumns;
			}
			return result;
		}

		/// <summary>
		/// Headers are computed once, before the loop, from the full column map, so columns first
		/// seen in these rows are included. Each queued row is sent to the context and the queue is
		/// then cleared.
		/// </summary>
		public void SendPendingRows() {
			PropertyCollection headers = this.ParseHeaders(this.headerSpec);
			for (int i = 0; i < this.pendingRows.m(); i++) {
				IResultRow row = this.context.xo();
				row.RI(true);
				row.RM(this.pendingRows.t(i) as ResultList);
				row.Rh(headers);
				this.context.xI();
			}
			this.pendingRows.Clear();
		}

		public void WriteChars(char[] data) { this.parser.H(data, 0, data.Length); }

		public void WriteCharRange(char[] data, int offset, int count) { this.parser.H(data, offset, count); }

		/// <summary>
		/// Starts per-response state over: rows, path, text buffer, type stack, aliases, limit info
		/// and the column counter. columnIndexes, fixedValues and the capture settings are kept.
		/// nextColumnIndex returns to 0, so call SetHeaders again whenever columnIndexes already
		/// holds indexes.
		/// </summary>
		public void Reset() {
			this.parser.EL();
			this.pendingRows = new ResultList();
			this.typeAliases = new LookupTable<string, string>();
			this.path = new SqlBuilder();
			this.currentRow = null;
			this.childRow = null;
			this.columnName = null;
			this.textBuffer = new SqlBuilder();
			this.inElement = false;
			this.typeStack = new FbZ();
			this.nextColumnIndex = 0;
			this.childRows = new ResultList();
			this.pendingRows = new ResultList();
			this.limitInfo = new LookupTable<string, string>();
			if (this.context != null) {
				try {
					this.pageProvider = (KLI)this.context.DZ("pageprovider");
					// The locator list is shared through the connection metadata. A list stored
					// earlier is adopted, and the current list is stored back so later readers see
					// the same one. Any failure here is swallowed and leaves the fields as they
					// were.
					global::ConnectionHandle handle = QueryMetadata.Ak(this.context);
					if (QueryMetadata.uI(handle, "QueryLocators") != null)
						this.queryLocators = (ItemList<string>)QueryMetadata.uI(handle, "QueryLocators");
					QueryMetadata.LC(handle, "QueryLocators", this.queryLocators);
				}
				catch (Exception) {
				}
			}
		}

		/// <summary>
		/// Disposes the parser. Limit info goes to the context only when limitInfo.q() is positive,
		/// that is, when a limit header was read.
		/// </summary>
		public void Finish() {
			this.parser.Dispose();
			if (this.limitInfo.q() > 0)
				ContextStore.G(this.context, "LimitInfo", this.limitInfo);
		}

		public void WriteText(string data) { this.parser.Ge(data); }

		/// <summary>
		/// Buffers text only while inside an element and before any conversion error. BOM removal
		/// and invalid-character replacement run first when enabled. On an exception the buffer is
		/// cut back and conversionError is set, and from then on this reader ignores text, because
		/// Reset does not clear conversionError.
		/// </summary>
		public void ReceiveSoapBytes(string data) {
			try {
				if (this.inElement && conversionError == null) {
					if (stripBom)
						data = data.Replace(char.ToString(SoapRequestBase.ByteOrderMark), "");
					if (replaceInvalidChars)
						data = ReplaceInvalid(data);
					textBuffer.Rb(DataUtils.sE(data));
				}
			}
			catch (Exception) {
				textBuffer.H(0);
				conversionError = ErrorMessages.CreateException("soap", "Unable to process SOAP response, conversion from byte to string failed.");
			}
		}

		public void OnComment(string text) {
		}

		/// <summary>
		/// Closes an element. It uses textBuffer for the element just ended, finishes the row when
		/// path matches pathPrefix, handles the done, size, queryLocator and result elements, and
		/// then cuts path back by the segment OnElementStart added.
		/// </summary>
		public void OnStartElement(string namespaceUri, string name, string qualifiedName, bool isEmpty) {
			name = this.StripPrefix(name);
			// Limit header values are read while path still ends at the limitInfo current, limit
			// or type element, before path is shortened. Finish publishes them.
			if (Lg.q(this.path, "/Envelope/Header/LimitInfoHeader/limitInfo/current"))
				this.limitInfo.aS("current", textBuffer.ToString());
			else if (Lg.q(this.path, "/Envelope/Header/LimitInfoHeader/limitInfo/limit"))
				this.limitInfo.aS("limit", textBuffer.ToString());
			else if (Lg.q(this.path, "/Envelope/Header/LimitInfoHeader/limitInfo/type"))
				this.limitInfo.aS("type", textBuffer.ToString());
			// A record element has ended. With fixedValues, their non-null values overwrite their
			// positions. With relationship child rows, one row is queued per child, each filled
			// with the parent's non-null values. Otherwise the row itself is queued unless the
			// filter below drops it.
			if (Lg.q(this.path, pathPrefix)) {
				// The next-page locator seen earlier is written into the finished row as the
				// "rows@next" column.
				if (nextLocator != null && currentRow != null)
					this.SetColumn(currentRow, "rows@next", nextLocator);
				if (fixedValues != null) {
					for (int i = 0; i < fixedValues.m(); i++) {
						object value = fixedValues.A(i);
						if (value != null)
							SetValue(currentRow, value, i);
					}
					this.AddRow(currentRow);
				}
				else if (this.childRows.m() > 0) {
					for (int i = 0; i < this.childRows.m(); i++) {
						ResultList row = (ResultList) this.childRows.A(i);
						if (currentRow != null) {
							for (int j = 0; j < currentRow.m(); j++) {
								object value = currentRow.A(j);
								if (value != null)
									SetValue(row, value, j);
							}
						}
						this.AddRow(row);
					}
					this.childRows = new ResultList();
				}
				else if (currentRow != null) {
					ServiceOption top = (this.typeStack.C() == 0) ? null : (this.typeStack.q() as ServiceOption);
					// With trackTypes and recordsOnly, a row is dropped when the type on top of
					// typeStack is missing or not IsEnabled, unless skipRow was set for it.
					if (!(trackTypes && !skipRow && recordsOnly && (top == null || !top.IsEnabled)))
						this.AddRow(currentRow);
				}
				// Row state is cleared, and with trackTypes the type entry PushType added when the
				// record began is taken off typeStack.
				currentRow = null;
				skipRow = false;
				if (trackTypes)
					this.typeStack.m();
			}
			// When the closing name matches the Value on top of typeStack, that entry is removed.
			// Closing "records" inside a relationship moves childRow into childRows. Closing an
			// element whose lowercase name is a typeAliases key ends the relationship.
			if (trackTypes) {
				ServiceOption top = (this.typeStack.C() == 0) ? null : (this.typeStack.q() as ServiceOption);
				if (top != null && top.Value.Equals(name)) {
					this.typeStack.m();
					if (top.Value.Equals("records") && inRelationship) {
						this.childRows.Add(childRow);
						childRow = null;
					}
				}
				else if (this.typeAliases.ContainsKey(name.ToLower()))
					inRelationship = false;
			}
			// done and size are kept only when no row is open. A locator goes to nextLocator when
			// the query pages itself or skipLocator is set; otherwise it goes to pageProvider.
			if (name.Equals("done") && currentRow == null && path.t("result/done") != -1)
				resultDone = textBuffer.ToString();
			else if (name.Equals("queryLocator") && path.t("/queryLocator") != -1) {
				if (this.QueryHandlesPaging() || skipLocator)
					nextLocator = textBuffer.ToString();
				else if (pageProvider != null) {
					bool dispatch;
					// With trackTypes and no fixedValues, a top-level query, queryMore or queryAll
					// locator is held in pendingLocator until its result element closes. Any other
					// locator has its parent row and column map stored in connection metadata
					// under keys built from ParentRowFormat and ParentRowDictFormat, and is then
					// queued or dispatched.
					if (trackTypes) {
						if (fixedValues == null)
							dispatch = !this.ContainsAny(path, "/queryResponse/result/queryLocator", "/queryMoreResponse/result/queryLocator", "/queryAllResponse/result/queryLocator");
						else
							dispatch = true;
						if (!dispatch) 
							pendingLocator = textBuffer.ToString();
						else {
							string locator = textBuffer.ToString();
							if (!DataUtils.sg(locator)) {
								try {
									global::ConnectionHandle handle = QueryMetadata.Ak(this.context);
									QueryMetadata.LC(handle, DataUtils.TT(ParentRowFormat, locator), (fixedValues != null) ? (fixedValues as object) : (currentRow as object));
									QueryMetadata.LC(handle, DataUtils.TT(ParentRowDictFormat, locator), this.columnIndexes as object);
									// With fixedValues the locator is dispatched at once.
									// locatorDispatched then stops the result-close branch from
									// dispatching queued locators.
									if (fixedValues != null) {
										this.locatorDispatched = true;
										pageProvider.jl(locator);
									}
									else {
										// queryLocators can be the list stored in connection
										// metadata by Reset, so it changes only under the static
										// syncRoot lock.
										bool lockTaken = false;
										try {
											Monitor.Enter(syncRoot, ref lockTaken);
											this.queryLocators.Add(locator);
										}
										finally {
											if (lockTaken)
												Monitor.Exit(syncRoot);
										}
									}
								}
								catch (SoapFaultException) {
								}
							}
						}
					}
					else
						pageProvider.jl(textBuffer.ToString());
				}
			}
			else if (name.Equals("size") && currentRow == null && path.t("result/size") != -1)
				resultSize = textBuffer.ToString();
			else {
				// When a query, queryMore or queryAll result closes and no locator was dispatched
				// directly, pendingLocator is queued. The entry at position 0 is then removed and
				// handed to pageProvider, so queued pages are requested one per closed result.
				bool isResult = name.Equals("result") && this.ContainsAny(path, "/queryResponse/result", "/queryMoreResponse/result", "/queryAllResponse/result");
				if (isResult) {
					if (!this.locatorDispatched) {
						bool lockTaken = false;
						try {
							Monitor.Enter(syncRoot, ref lockTaken);
							if (!DataUtils.sg(pendingLocator))
								this.queryLocators.Add(pendingLocator);
							if (this.queryLocators.NF() > 0) {
								string nextQueryLocator = this.queryLocators.FT(0);
								this.queryLocators.RemoveAt(0);
								pageProvider.jl(nextQueryLocator);
							}
						}
						finally {
							if (lockTaken)
								Monitor.Exit(syncRoot);
						}
					}
				}
				else if (currentRow != null && this.columnName != null && this.inElement) {
					ResultList target = inRelationship ? childRow : currentRow;
					if (target != null) {
						string text = textBuffer.ToString();
						this.SetColumn(target, this.columnName, text);
						if (captureMode != CaptureMode.None) {
							try {
								this.CaptureValue(name);
							}
							catch (SoapFaultException ex) {
								if (logger != null)
									logger.gw(3, LogCategory.o.jQ("300"), ex);
							}
						}
					}
				}
			}
			// path.H gets path.X() less the name length plus one, which matches the "/" and name
			// that OnElementStart gave to path. For "Id" that is three less.
			int length = this.path.X() - (name.Length + 1);
			this.path.H(length);
			this.textBuffer.H(0);
			this.inElement = false;
			// The capture ends when any listed tag closes while a row is open, not only the tag
			// that began it.
			if (captureMode != CaptureMode.None && currentRow != null && (includedTags.Contains(name) || excludedTags.Contains(name)))
				EndCapture();
			this.columnName = null;
		}

		/// <summary>
		/// Keeps the text after the first ":", so "sf:Id" becomes "Id". A name without a colon
		/// comes back unchanged.
		/// </summary>
		string StripPrefix(string name) {
			string result = name;
			int index = name.IndexOf(":");
			if (index != -1) {
				int start = index + 1;
				result = StringHelper.H(name, start);
			}
			return result;
		}

		/// <summary>
		/// These callbacks do nothing; only element start, element end and text affect the rows.
		/// </summary>
		public void OnWarning(int code, string message) {
		}

		public void OnProcessingInstruction(string text) {
		}

		public void OnAttributes(string name, string[] values) {
		}

		public void OnEvdefen(string text) {
		}

		public void OnDocType(string text) {
		}

		public void OnEntity(string name) {
		}

		public void OnNamespace(string prefix, string uri) {
		}

		/// <summary>
		/// Extends path with the element name and starts a new row when path matches pathPrefix.
		/// Below the prefix it picks the column name. It also clears textBuffer, sets inElement for
		/// ReceiveSoapBytes and may begin a capture.
		/// </summary>
		public void OnElementStart(string namespaceUri, string name, string qualifiedName, bool isEmpty) {
			name = this.StripPrefix(name);
			this.path.Rb("/").Rb(name);
			if (Lg.q(this.path, pathPrefix)) {
				this.currentRow = new ResultList();
				if (trackTypes)
					this.PushType(name);
			}
			// By default the column name is the part of path after pathPrefix and its slash:
			// StringHelper.L gets pathPrefix.Length + 1. Elements outside a row get no column
			// name.
			if (this.path.t(pathPrefix) != -1 && this.path.X() > pathPrefix.Length && currentRow != null) {
				this.columnName = StringHelper.L(path, pathPrefix.Length + 1);
				if (trackTypes) {
					string lowerName = name.ToLower();
					// An element named in typeAliases whose name does not end in "__c" opens a
					// nested type. If PushType returns null, the element starts a relationship;
					// otherwise the row is marked skipRow. Either way the element itself gets no
					// column.
					if (!lowerName.EndsWith("__c") && this.typeAliases.ContainsKey(lowerName)) {
						ServiceOption option = this.PushType(name);
						if (option == null) {
							relationshipName = lowerName;
							inRelationship = true;
						}
						else
							skipRow = true;
						this.columnName = null;
					}
					else if (inRelationship) {
						// Inside a relationship, "records" starts a fresh childRow with its own
						// type entry. Other fields are named Key plus "." plus the field, taken
						// from the top of typeStack, for example "Owner.Name".
						if (name.Equals("records")) {
							this.columnName = null;
							this.PushType(name);
							childRow = new ResultList();
						}
						else {
							ServiceOption option = (ServiceOption)typeStack.q();
							this.columnName = option.Key + "." + name;
						}
					}
					else {
						// Outside a relationship, fields of an IsEnabled type keep their bare
						// name. So do names where DataUtils.Fk matches "rsbexpr" and DataUtils.FL
						// does not match "__c". All other fields are prefixed with the type key.
						ServiceOption option = (ServiceOption)typeStack.q();
						if (option.IsEnabled)
							this.columnName = name;
						else if (DataUtils.Fk(name, "rsbexpr", false) && !DataUtils.FL(name, "__c", true))
							this.columnName = name;
						else
							this.columnName = option.Key + "." + name;
					}
				}
			}
			else
				this.columnName = null;
			textBuffer.H(0);
			inElement = true;
			// If BeginCapture throws a SoapFaultException, it is logged and parsing continues.
			if (captureEnabled) {
				try {
					this.BeginCapture(name);
				}
				catch (SoapFaultException ex) {
					if (logger != null)
						logger.gw(3, LogCategory.o.jQ("300"), ex);
				}
			}
		}

		/// <summary>
		/// Walks the parser attributes until parser.m(i) is "type" and takes parser.y(i) as the
		/// type name. A ServiceOption is pushed only if that name contains ":": "sf:Contact" gives
		/// local type "Contact". The Key is the resolved alias, or the local type when there is
		/// none. A "records" element resolves by local type, any other by its own name. Without
		/// such a type attribute, nothing is pushed and null is returned.
		/// </summary>
		ServiceOption PushType(string name) {
			string attributeName = null;
			string typeName = null;
			for (int i = 0; i < this.parser.A(); i++) {
				attributeName = this.parser.m(i);
				if (attributeName.Equals("type"))
					typeName = this.parser.y(i);
				if (typeName != null) {
					int index = typeName.IndexOf(":");
					string localType = StringHelper.H(typeName, index + 1);
					string lookupName = name.Equals("records") ? localType : name;
					if (index != -1) {
						ServiceOption option = new ServiceOption();
						option.Value = name;
						string alias = this.ResolveAlias(lookupName.ToLower());
						if (alias == null || alias.Equals(""))
							option.Key = localType;
						else
							option.Key = alias;
						// An AggregateResult type is flagged IsEnabled. Its fields then keep bare
						// names and its rows pass the recordsOnly filter.
						if (option.Key.Equals("AggregateResult"))
							option.IsEnabled = true;
						this.typeStack.L(option);
						return option;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Inside a relationship, the relationship's alias may be "type||alias", and the second
		/// part wins when the first equals name per DataUtils.AM. Otherwise the plain alias for
		/// name is returned, which may be null or empty.
		/// </summary>
		string ResolveAlias(string name) {
			string result;
			if (inRelationship && this.typeAliases.ContainsKey(this.relationshipName.ToLower())) {
				string[] parts = DataUtils.Sc(this.typeAliases.t(this.relationshipName.ToLower()), "||");
				if (parts.Length > 1 && DataUtils.AM(parts[0], name)) {
					result = parts[1];
					return result;
				}
			}
			result = this.typeAliases.t(name);
			return result;
		}

		public void OnTagValue(string name, string value) {
		}

		/// <summary>
		/// Replaces each character that SoapRequestBase.IsInvalidXmlChar rejects with "?". The
		/// length stays the same, so three characters with a rejected middle one give "a?b".
		/// </summary>
		static string ReplaceInvalid(string text) {
			char[] chars = new char[text.Length];
			for (int i = 0; i < text.Length; i++) {
				char c = text[i];
				if (SoapRequestBase.IsInvalidXmlChar(c))
					chars[i] = '?';
				else
					chars[i] = c;
			}
			string result = new string(chars);
			return result;
		}

		/// <summary>
		/// Returns true as soon as builder.t is not -1 for one of the values, and false when none
		/// matches or no values are given.
		/// </summary>
		bool ContainsAny(SqlBuilder builder, params string[] values) {
			foreach (string value in values) {
				if (builder.t(value) != -1)
					return true;
			}
			return false;
		}

		IStatementContext context;
		MergeResponseParser parser;
		/// <summary>
		/// Top-level locator held until the enclosing result element closes.
		/// </summary>
		string pendingLocator;
		bool trackTypes;
		LookupTable<string, string> typeAliases;
		string captureName;
		ILogger logger;
		string pathPrefix = null;
		SqlBuilder path = new SqlBuilder();
		ResultList currentRow = null;
		ResultList fixedValues = null;
		ItemList<string> queryLocators = new ItemList<string>();
		/// <summary>
		/// Set once a locator has gone straight to pageProvider; after that the result-close branch
		/// no longer dispatches queued locators.
		/// </summary>
		bool locatorDispatched = false;
		ResultList childRow = null;
		string relationshipName = null;
		string columnName = null;
		string headerSpec = null;
		SqlBuilder textBuffer = new SqlBuilder();
		bool inElement = false;
		/// <summary>
		/// Maps each column name to its int position in every row. It is shared with SetHeaders,
		/// ParseHeaders and the locator metadata.
		/// </summary>
		PropertyCollection columnIndexes = new PropertyCollection();
		PropertyCollection mappedColumns = new PropertyCollection();
		/// <summary>
		/// Starts at -1 but Reset, called by the constructor, sets it to 0 before any column is
		/// added.
		/// </summary>
		int nextColumnIndex = -1;
		FbZ typeStack = null;
		/// <summary>
		/// Child rows of the current record's relationship; each becomes its own output row.
		/// </summary>
		ResultList childRows = null;
		ResultList pendingRows = null;
		LookupTable<string, string> limitInfo = null;
		string resultSize = null;
		string resultDone = null;
		string nextLocator = null;
		/// <summary>
		/// Once set, it blocks all further text in ReceiveSoapBytes.
		/// </summary>
		SoapFaultException conversionError = null;
		bool inRelationship = false;
		bool recordsOnly = false;
		bool skipRow = false;
		KLI pageProvider = null;
		ItemList<string> includedTags = new ItemList<string>();
		ItemList<string> excludedTags = new ItemList<string>();
		CaptureMode captureMode = CaptureMode.None;
		CaptureMode defaultCaptureMode = CaptureMode.Json;
		SqlBuilder rawCapture = new SqlBuilder();
		Lp xmlCapture = null;
		JsonBuilder jsonCapture = null;
		bool captureEnabled = false;
		bool stripBom = false;
		bool replaceInvalidChars = false;
		bool skipLocator = false;

		/// <summary>
		/// Static, so a single lock guards queryLocators across all reader instances.
		/// </summary>
		public static object syncRoot = new object();

		/// <summary>
		/// Formats for the connection-metadata keys under which a nested locator's parent row and
		/// column map are stored.
		/// </summary>
		public static readonly string ParentRowFormat = "ParentRow-{0}";

		public static readonly string ParentRowDictFormat = "ParentRowDict-{0}";
	}
}

namespace SalesforceConnector
{
	/// <summary>
	/// Restores deleted records. Inputs become request settings with isUndelete set, a
	/// DeleteRowOperation makes the request, OnRow collects each returned row, and a summary row is
	/// written at the end.
	/// </summary>
	class RestoreOperation : SalesforceDataLoader, IOperation, IBulkResultListener
	{
		public string GetOutputName() {
			string result = null;
			return result;
		}

		/// <summary>
		/// XML takes precedence over id, and with neither a SoapFaultException is raised before any
		/// request. ResultRows is cleared so that only this run's results are reported.
		/// </summary>
		public void Execute(IStatementContext statementContext) {
			this.Initialize(statementContext);
			string xml = serviceContext.Dx("XML");
			string id = serviceContext.Dx("id");
			this.requestSettings.FZ("objectname", "test");
			this.requestSettings.FZ("throwsoaperrors", "false");
			this.requestSettings.FZ("isUndelete", "true");
			if (!DataUtils.sg(xml))
				this.requestSettings.FZ("soapbody", xml);
			else if (!DataUtils.sg(id))
				this.ResolveIds(id);
			else
				throw new SoapFaultException("undelete", "The ID or XML inputs must be specified to restore an object from Salesforce's recycle bin.");
			this.requestSettings.FZ("connectionobject", this.connectionObjectName);
			this.ResultRows.Clear();
			statementContext.wS(new DeleteRowOperation(), this.requestSettings, this);
			this.ReportResults(this.ResultRows);
		}

		/// <summary>
		/// Runs the id input through the bulk client. When rows.aE() is zero or less, the raw id
		/// becomes the single "id" setting. Otherwise each rows.PZ(0) is added as "id#" while
		/// rows.aS() holds. Client failures become a SoapFaultException.
		/// </summary>
		void ResolveIds(string id) {
			BulkApiClient client = ((ConnectionHandle)connectionInfo).wb();
			RowSource rows;
			try {
				rows = client.U(EventEntity.O(id).X());
			}
			catch (Exception ex) {
				throw new SoapFaultException("", FWF.r(ex));
			}
			this.requestSettings.RF("id");
			if (rows.aE() <= 0)
				this.requestSettings.FZ("id", id);
			else
				while (rows.aS())
					this.requestSettings.FZ("id#", rows.PZ(0));
		}

		public void OnRow(IResultRow row) {
			ResultRow result = (row as IHeaderOptions).L();
			this.ResultRows.Add(result);
		}

		/// <summary>
		/// Joins the ids of rows whose "success" reads true (false when unreadable) into a comma
		/// list. success is string.Concat of a bool, so two successes give ID "a,b" and success
		/// "True", and none give "False".
		/// </summary>
		void ReportResults(ResultList results) {
			SqlBuilder ids = new SqlBuilder();
			for (int i = 0; i < results.m(); i++) {
				ResultRow result = (ResultRow)results.t(i);
				bool success = DataUtils.Ar(result.r("success"), false);
				if (success)
					ids.Rb((ids.X() == 0) ? "" : ",").Rb(result.r("id"));
			}
			this.serviceContext.DT("*");
			this.serviceContext.Fj("success", string.Concat(ids.X() != 0));
			this.serviceContext.Fj("ID", ids.ToString());
			this.serviceContext.xI();
		}
	}
}

namespace SalesforceConnector
{
	class UpdateOperation : SoapRequestBase, IOperation
	{
		public UpdateOperation() {
		}

		public string GetOutputName() {
			string result = null;
			return result;
		}

		/// <summary>
		/// Requires objectname, and a DR result of at least 1 for id or soapbody, before the
		/// "update" request is written.
		/// </summary>
		public void Execute(IStatementContext statementContext) {
			if (DataUtils.sg(statementContext.Dx("objectname")))
				throw ErrorMessages.CreateException("QueryException", "The 'objectname' input attribute must be specified.");
			if (statementContext.DR("id") < 1 && statementContext.DR("soapbody") < 1)
				throw ErrorMessages.CreateException("QueryException", "The 'id' input attribute must be specified.");
			this.V = statementContext;
			this.WriteRequest(statementContext, new SoapServiceClient(this.V), "update", statementContext.Dx("objectname"));
		}
	}
}

namespace SalesforceConnector
{
	class BulkUploadOperation2 : SoapRequestBase, IOperation
	{
		/// <summary>
		/// Uploads CSV job data over HTTP, authenticated with the session id as a Bearer token. A
		/// CSVFilePath is encoded and sent as the body; without one the Content stream is attached;
		/// with neither, a SoapFaultException is raised. Uploaded = true is reported after the
		/// call.
		/// </summary>
		public void Execute(IStatementContext statementContext) {
			this.V = statementContext;
			ConnectionHandle connection = statementContext.DZ("connection") as ConnectionHandle;
			string encodedContent = null;
			string csvFilePath = statementContext.Dx("CSVFilePath");
			string contentUrl = statementContext.Dx("ContentUrl");
			ContentStream content = statementContext.DZ("stream:content") as ContentStream;
			bool noFilePath = DataUtils.sg(csvFilePath);
			if (!noFilePath) {
				connection.q(ConnectionFlags.T, "UploadJobDataV2");
				encodedContent = ContentEncoder.d(statementContext, csvFilePath, 2);
			}
			else if (content == null)
				throw new SoapFaultException("", "You need to provide the job data by using one of the following inputs: CSVFilePath, Content.");

			// The stream is used only when Content exists and nothing was encoded, so a file path
			// wins over a stream.
			bool useStream = content != null && DataUtils.sg(encodedContent);
			HttpRequestBuilder request = new HttpRequestBuilder(statementContext.xa(), QueryMetadata.AO(statementContext));
			string url = SoapRequestBase.GetServerUrl(this.V);
			string uploadUrl = StringHelper.J(url, 0, url.IndexOf("/services/")) + "/" + contentUrl;
			request.ce(uploadUrl);
			request.ON("text/csv");
			request.e("application/json");
			request.Oq("Bearer " + SoapRequestBase.GetSessionId(this.V));
			request.hL(statementContext.DZ("logger") as ILogger);
			if (useStream)
				request.f(content);
			HttpCall call = new HttpCall(request);
			try {
				if (!useStream)
					call.A(encodedContent);
				call.O();
			}
			finally {
				// call.u() runs even when sending throws.
				call.u();
			}
			this.V.xo().RF("*");
			this.V.xo().FZ("Uploaded", "true");
			this.V.xI();
		}

		public string GetOutputName() {
			string result = null;
			return result;
		}
	}
}

namespace SalesforceConnector
{
	class UpsertOperation : SoapRequestBase, IOperation
	{
		public UpsertOperation() {
		}

		public string GetOutputName() {
			string result = null;
			return result;
		}

		/// <summary>
		/// A soapbody makes externalidcolumn optional; otherwise both objectname and
		/// externalidcolumn are required before the "upsert" request.
		/// </summary>
		public void Execute(IStatementContext statementContext) {
			if (DataUtils.sg(statementContext.Dx("objectname")))
				throw new ServiceException("The 'objectname' input attribute must be specified.");
			if (DataUtils.sg(statementContext.Dx("soapbody")) && DataUtils.sg(statementContext.Dx("externalidcolumn")))
				throw new ServiceException("The 'externalidcolumn' input attribute must be specified.");
			this.V = statementContext;
			this.WriteRequest(statementContext, new SoapServiceClient(this.V), "upsert", statementContext.Dx("objectname"));
		}
	}
}

namespace SalesforceConnector
{
	/// <summary>
	/// Ignores attachment metadata and passes each byte block to buffer. An IOException from that
	/// is dropped.
	/// </summary>
	internal class StreamSink : pKC
	{
		public void OnAttachmentCount(int count, bool[] flags)
		{
		}

		public void OnAttachmentBegin(int index)
		{
		}

		public void OnAttachmentInfo(string name, int index, int size, string contentType, bool[] flags)
		{
		}

		public void OnAttachmentFlags(string[] names, bool[] flags)
		{
		}

		public void OnAttachmentNames(int count, string[] names)
		{
		}

		public void WriteBytes(byte[] data, string name, long position, int length)
		{
			try {
				this.buffer.DM(data);
			}
			catch (IOException) {
			}
		}

		FJW buffer = new FJW();
	}
}

namespace SalesforceConnector
{
	/// <summary>
	/// Builds OAuth endpoint URLs. A non-empty LoginURL contributes its ResolveHost result;
	/// otherwise the sandbox flag picks the test or the login host.
	/// </summary>
	class OAuthUrlBuilder
	{
		public static string BuildAuthorizeUrl(string loginUrl, bool sandbox) {
			string result;
			if (!DataUtils.sg(loginUrl))
				result = DataUtils.TT("https://{0}/services/oauth2/authorize", ResolveHost(loginUrl));
			else
				result = (sandbox ? "https://test.salesforce.com/services/" : "https://login.salesforce.com/services/") + "oauth2/authorize";
			return result;
		}

		public static string BuildTokenUrl(string loginUrl, bool sandbox) {
			string result;
			if (!DataUtils.sg(loginUrl))
				result = DataUtils.TT("https://{0}/services/oauth2/token", ResolveHost(loginUrl));
			else
				result = (sandbox ? "https://test.salesforce.com/services/" : "https://login.salesforce.com/services/") + "oauth2/token";
			return result;
		}

		/// <summary>
		/// Any URL parse failure becomes a SoapFaultException that names the URL and carries the
		/// original exception.
		/// </summary>
		public static string ResolveHost(string loginUrl) {
			try {
				Uri uri = new Uri(loginUrl);
				return uri.m();
			}
			catch (Exception ex) {
				throw new SoapFaultException("300", "LoginURL " + loginUrl + " cannot be parsed as a URL: " + DataUtils.vg(ex), ex);
			}
		}

		/// <summary>
		/// Strips one pair of surrounding double quotes only when there is text between them. A
		/// quoted "ab" becomes ab, while two bare quotes stay as they are.
		/// </summary>
		public static string Unquote(string value) {
			if (value.Length > 2 && value.StartsWith("\"") && value.EndsWith("\""))
				value = StringHelper.J(value, 1, value.Length - 1);
			return value;
		}

		public static string BuildUserInfoUrl(string loginUrl, bool sandbox) {
			string result;
			if (!DataUtils.sg(loginUrl))
				result = DataUtils.TT("https://{0}/services/oauth2/userinfo", ResolveHost(loginUrl));
			else
				result = (sandbox ? "https://test.salesforce.com/services/" : "https://login.salesforce.com/services/") + "oauth2/userinfo";
			return result;
		}

		/// <summary>
		/// The grant type comes from OAuthGrantType, defaulting to CODE. The auth scheme overrides
		/// it to PASSWORD or CLIENT, and a GrantType input overrides everything. The result is
		/// written under three names.
		/// </summary>
		public static void ApplyGrantType(ConnectionHandle connection, IStatementContext statementContext, IResultRow row) {
			string authScheme = connection.wP("");
			string grantType = DataUtils.AL(connection.wP("OAuthGrantType"), "CODE");
			if (DataUtils.AM(authScheme, "OAuthPassword"))
				grantType = "PASSWORD";
			else if (DataUtils.AM(authScheme, "OAuthClient"))
				grantType = "CLIENT";
			string value = DataUtils.AL(statementContext.Dx("GrantType"), grantType);
			row.FZ("GrantType", value);
			row.FZ("OAuthGrantType", value);
			row.FZ("grant_type", value);
		}
	}
}

namespace SalesforceConnector
{
	class SettingsResolver : DataErrorBase
	{
		protected internal SettingsResolver() {
			this.overrides = new LookupTable<string, string>();
		}

		/// <summary>
		/// Returns the override for key only when category equals MessageFormatter.A and the
		/// override is non-empty; otherwise it returns key itself.
		/// </summary>
		public string ResolveSetting(string category, string key) {
			string result = key;
			if (category.Equals(MessageFormatter.A)) {
				string value = this.overrides.t(key);
				if (!DataUtils.sg(value))
					result = value;
			}
			return result;
		}

		LookupTable<string, string> overrides = null;

		public static SettingsResolver Instance = new SettingsResolver();
	}
}

namespace SalesforceConnector
{
	class ConstantsHolder
	{
		public ConstantsHolder() { }
	}
}

namespace SalesforceConnector
{
	class ManualSignal
	{
		public void Signal()
		{
			this.signaled = true;
		}

		/// <summary>
		/// Volatile, so a write made by Signal is seen by other threads.
		/// </summary>
		volatile bool signaled = false;
	}
}

namespace SalesforceConnector
{
	/// <summary>
	/// Table-driven reflected CRC. The static constructor builds 256 entries with eight
	/// shift-and-xor steps each. crc starts, and resets, at all ones; Update and UpdateRange fold
	/// in bytes; GetValue xors with all ones. Updates accumulate, so call Reset before reusing an
	/// instance.
	/// </summary>
	sealed class Crc32
	{
		static Crc32()
		{
			Crc32.CrcTable = new uint[256];
			for (uint index = 0u; index < 256u; index += 1u) {
				uint entry = index;
				for (int j = 0; j < 8; j++)
					if ((entry & 1u) != 0u)
						entry = ((entry >> 1) ^ 3988292384u);
					else
						entry >>= 1;
				Crc32.CrcTable[(int)index] = entry;
			}
		}

		public void Reset()
		{
			this.crc = uint.MaxValue;
		}

		public void Update(byte[] data, uint offset, uint count)
		{
			for (uint i = 0u; i < count; i += 1u) {
				// Indexes the table with the low byte of crc xor the data byte, then xors that
				// entry with crc shifted right by 8.
				this.crc = Crc32.CrcTable[(byte)this.crc ^ data[offset + i]] ^ this.crc >> 8;
			}
		}

		public void UpdateRange(byte[] data, int offset, int count)
		{
			for (long i = 0; i < count; i++) {
				this.crc = Crc32.CrcTable[(byte)this.crc ^ data[offset + i]] ^ this.crc >> 8;
			}
		}

		public uint GetValue()
		{
			// The final xor means that an instance with no updates returns 0.
			uint result = this.crc ^ uint.MaxValue;
			return result;
		}

		uint crc = uint.MaxValue;

		public static readonly uint[] CrcTable;
	}
}

namespace SalesforceConnector
{
	class ValueParser
	{
		/// <summary>
		/// null gives 0 and surrounding whitespace is trimmed, so " 42 " gives 42. Anything
		/// int.Parse rejects, overflow included, becomes a SoapFaultException that quotes the
		/// value.
		/// </summary>
		public static int ParseInt(string value) {
			int result;
			if (value == null)
				result = 0;
			else {
				try {
					result = int.Parse(value.Trim());
				}
				catch (Exception) {
					throw new SoapFaultException("rsb:StrFormat", "Error parsing integer value [" + value + "]");
				}
			}
			return result;
		}

		/// <summary>
		/// After trimming, accepts "1", "yes" or "true" and "0", "no" or "false", with the words
		/// matched in any case. null is false, and any other text throws a SoapFaultException.
		/// </summary>
		public static bool ParseBool(string value) {
			bool result;
			if (value == null)
				result = false;
			else {
				value = value.Trim();
				if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true"))
					result = true;
				else if (!value.Equals("0") && !value.ToLower().Equals("no") && !value.ToLower().Equals("false"))
					throw new SoapFaultException("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
				else
					result = false;
			}
			return result;
		}
	}
}
