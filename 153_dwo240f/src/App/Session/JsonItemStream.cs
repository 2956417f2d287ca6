/*
 * Turns JSON parse events into output items for an RSBContext. LoadPaths, reached through
 * ParseInput or ParseFragment, creates a JsonParser with this object as its handler and sorts the
 * requested paths into simple and repeating lists. It must run before ParseJson, ParseChars or
 * ResetStream. As SetValue, StartElement and EndElement fire, PathTracker follows the current
 * path, and paths that match the lists open items in Writer. Each value is stored in CurrentValue
 * until its element ends and is written. EmitItems moves the finished rows into Context, or into
 * ItemConsumer when one is set. An exception inside a handler is kept in base.Q, and later events
 * are skipped.
 */
using System;
using System.Collections;

namespace App.Session {
	//Abstraction of an RSBContext that can handle nested data using hash keys
	internal class JsonItemStream : StreamBase, IStreamSink, IJsonHandler {

		/// <summary>
		/// PathIndex comes from the XPathHashingAlgorithm input and is shared with PathTracker.
		/// PathBuilder is taken from PathTracker and passed to ItemCallback on every element start
		/// and end.
		/// </summary>
		protected internal PathHashIndex PathIndex;
		protected internal PathTracker PathTracker;
		protected internal TextBuilder PathBuilder;

		/// <summary>
		/// Context supplies the input settings, the output items and the PAGEPROVIDER object, and
		/// it receives PushItem when no ItemConsumer is set.
		/// </summary>
		protected internal MelmeTro.RSBContext Context;
		protected internal JsonParser Parser;
		protected internal IItemConsumer ItemConsumer = null;
		protected internal ValueMap ValueNameMap = null;
		protected internal bool EmitEmptyValues = true;
		/// <summary>
		/// SimplePaths are compared with the whole current path. RepeatingPaths hold keys that
		/// contain StreamBase.l after their first character, and GetNameMapKey matches them against
		/// paths.
		/// </summary>
		protected internal ObjectList SimplePaths = new ObjectList();
		protected internal ObjectList RepeatingPaths = new ObjectList();
		protected internal ObjectList PendingPaths = new ObjectList();
		/// <summary>
		/// CustomPaths are the paths whose value becomes PageValue for the page provider.
		/// </summary>
		protected internal ObjectList CustomPaths = new ObjectList();

		protected internal ValueMap AttributeNameMap = null;
		/// <summary>
		/// When set, StartItem also writes _repeatpath entries for each newly started item.
		/// </summary>
		private bool ForceRepeat = false;
		/// <summary>
		/// This value reaches the parser only through ConfigureParser, so SetInputFormat must be
		/// called before LoadPaths or ResetStream.
		/// </summary>
		protected internal int InputFormat = 0;
		protected internal bool EscapeValues = false;
		private IItemCallback ItemCallback = null;
		protected internal string PageUrlFormat = "{0}";
		protected internal bool UsePageProvider = true;
		protected internal bool CaseInsensitive = false;
		protected internal bool OutputOuterValue = false;
		protected internal bool EmitSingleValue = true;
		protected internal JsonOutputWriter Writer = new JsonOutputWriter();
		/// <summary>
		/// SetValue fills this, and it is cleared on each element start and after a named element
		/// is written. A null value at EndElement means the element carried no scalar value.
		/// </summary>
		protected internal string CurrentValue = null;
		protected internal bool HasValueNameMap = false;
		protected internal bool HasRepeatingPaths = false;
		protected internal bool UsePrefixedPath = false;
		/// <summary>
		/// Caches a path's matching repeating key. Paths with no match are not cached and are
		/// searched again each time they occur.
		/// </summary>
		protected internal ValueMap ResolvedPaths = new ValueMap();
		private bool HasAttributeNameMap = false;
		protected internal string WildcardPath = "";
		/// <summary>
		/// Set when "[" opens, and cleared by the next SetValue or StartElement. If it is still
		/// true at EndElement, nothing arrived between the brackets.
		/// </summary>
		protected internal bool ArrayPending = false;
		protected internal string PageValue = null;
		protected internal bool PageLoaded = false;
		/// <summary>
		/// Set when the parser stack returns to its outermost level. EmitItems reads it to decide
		/// on the outer-value fallback.
		/// </summary>
		protected internal bool OuterValueEmitted = false;
		protected internal bool ObjectStarted = false;
		protected internal bool ArrayStarted = false;

		//JSON
		public JsonItemStream(MelmeTro.RSBContext context) {
			int hashIndex;

			//the context is required
			if (object.ReferenceEquals(context, null)) {
				// Rejects a null context before any field is set.
				throw new MelmeTro.RSBException("JsonStream", "The context must be specified for JsonStream to create items.");
			}
			//else
			Context = context;

			//if there is a hashing algorithm input, use that, otherwise default to 2
			hashIndex = StringUtil.LQ((string)Context.GetInput("XPathHashingAlgorithm"), 2);
			PathIndex = new PathHashIndex(hashIndex, 1);

			PathTracker = new PathTracker(PathIndex);
			PathBuilder = PathTracker.b();
		}
		/// <summary>
		/// A null uniqueKeyRegex throws on Length. An empty one adds no key, so LoadPaths falls
		/// back to "/json".
		/// </summary>
		public void ParseNamedValue(string elementPath, string uniqueKeyRegex) {
			ItemList<string> keys = new ItemList<string>();
			if (uniqueKeyRegex.Length > 0) {
				keys.Add(uniqueKeyRegex);
			}

			this.ParseInput(elementPath, keys);
		}
		/// <summary>
		/// LoadPaths builds the parser that ParseJson uses, so it has to come first. Flush then
		/// finishes what is left in Writer.
		/// </summary>
		public void ParseInput(string elementPath, ItemList<string> uniqueKeyRegexes) {
			this.LoadPaths(uniqueKeyRegexes);

			ParseJson(elementPath);

			Flush();
		}
		//no Sax
		public void ParseFragment(string uniqueKeyRegex) {
			// Only prepares the parser and paths. The caller then supplies input through
			// ParseChars or ParseCharBuffer and ends with FlushStream.
			ItemList<string> keys = new ItemList<string>();

			//if there is a uniqueKeyRegex argument, use that
			if (uniqueKeyRegex.Length > 0) {
				keys.Add(uniqueKeyRegex);
			}

			this.LoadPaths(keys);
		}
		/// <summary>
		/// A new parser is created on every call, but paths are added to the existing lists without
		/// clearing them. A second call therefore accumulates paths.
		/// </summary>
		public virtual void LoadPaths(ItemList<string> uniqueKeyRegexes) {
			Parser = new JsonParser((IJsonHandler)this);
			ConfigureParser();

			if (uniqueKeyRegexes.Lq() == 0) {//no paths given, fall back to the /json path
				SimplePaths.Add((object)"/json");
			} else {
				ItemEnumerator<string> items = uniqueKeyRegexes.H();
				try {
					while (items.MoveNext()) {
						string path = items.get_Current();
						// Keys are normalised with the CaseInsensitive value in effect at this
						// moment. If StreamBase.l appears at index 0 or not at all, the key counts
						// as simple.
						string key = StreamBase.n(path, CaseInsensitive);
						if (key.IndexOf(StreamBase.l) > 0) {
							RepeatingPaths.Add((object)key);
						} else {
							SimplePaths.Add((object)key);
						}
					}
				} finally {
					// The enumerator is disposed even when normalising a path throws.
					if (items != null) {
						((System.IDisposable)items).Dispose();
					}
				}
			}
			this.Writer.n();
			// These flags are recomputed here because the path lists have just changed. StartItem
			// and WriteNamedValue test only the flags.
			HasValueNameMap = ValueNameMap != null && ValueNameMap.Q() > 0;
			HasRepeatingPaths = RepeatingPaths != null && RepeatingPaths.c() > 0;
		}

		private void ConfigureParser() {
			// Charset and InputFormat take the values current at this call, so changing them later
			// has no effect until ResetStream runs.
			Parser.f(false);//CacheContent
			Parser.j("CacheContent=False");
			Parser.j("TrackNameStackIndexes=True");
			Parser.j("FireEndElementBeforeStackUpdate=True");
			Parser.j("Charset=" + base.X);
			Parser.j("InputFormat=" + InputFormat);
			Parser.j("FireEventsOnBrackets=True");
		}

		/// <summary>
		/// Needs Parser from LoadPaths. The options are applied again after Parser.gg().
		/// </summary>
		public void ResetStream() {
			Parser.gg();

			ConfigureParser();
		}
		public void ParseJson(string json) {
			o();
			
			base.p();
			Parser.p(json);

			// Checked before any parsing: if base.T is set and lacks the text built from base.u
			// and "json", a 500 error quoting base.T is raised.
			if ((base.T != null) && (!base.T.Contains(StringUtil.LU(base.u, "json")))) {
				throw ErrorFactory.U("500", "Invalid JSON markup. Expected json, but instead found [{0}].", new string[] { base.T });
			}
			// Exceptions thrown inside the handlers are stored in base.Q and do not reach this
			// catch. Only parser failures are rewrapped here.
			try {
				Parser.gs();
			} catch (Exception ex) {
				// A message containing "Invalid JSON" gets the "Expected json" wording. Any other
				// failure becomes a plain 500 RSBException with the same text.
				if (StringUtil.hx(ex).Contains("Invalid JSON")) {
					throw ErrorFactory.U("500", "{0} Expected json, but could not parse the response.", StringUtil.hx(ex));
				}

				throw new MelmeTro.RSBException("500", StringUtil.hx(ex));
			}
		}
		public void ParseChars(char[] buffer, int offset, int length) {
			o();
			
			base.p();
			// Same error wrapping as ParseJson, but without the base.T check.
			try {
				Parser.y(buffer, offset, length);
			} catch (Exception ex) {
				if (StringUtil.hx(ex).Contains("Invalid JSON")) {
					throw ErrorFactory.U("500", "{0} Expected json, but could not parse the response.", StringUtil.hx(ex));
				}

				throw new MelmeTro.RSBException("500", StringUtil.hx(ex));
			}
		}

		public virtual void Flush() {
			this.Writer.n();
			o();
		}

		/// <summary>
		/// Always throws.
		/// </summary>
		public virtual KeyValueMap<string, string> GetFlattenedValues() {
			//this class doesn't flatten
			throw new MelmeTro.RSBException("JsonStream", "Use JsonStreamFlatten for flattening functionality.");
		}

		public void SetItemConsumer(IItemConsumer consumer) {
			ItemConsumer = consumer;
		}

		/// <summary>
		/// The map is passed through S with ais and the current CaseInsensitive value, so
		/// SetCaseInsensitive should be called first. The flag is taken from the map as given.
		/// </summary>
		public virtual void SetValueNameMap(ValueMap map) {
			ValueNameMap = S(map, ais, CaseInsensitive);
			HasValueNameMap = map != null && map.Q() > 0;
		}
		public void SetEmitEmptyValues(bool value) {
			this.EmitEmptyValues = value;
		}
		/// <summary>
		/// The Write methods pass values straight to Writer, outside the path matching that the
		/// parse handlers perform.
		/// </summary>
		public void WriteBoolean(bool value) {
			this.Writer.K(value);
		}
		public void WriteStringValue(string value) {
			this.Writer.i(value);
		}
		public void WriteInt32(int value) {
			this.Writer.w(value);
		}
		public void WriteNumber(int value) {
			this.Writer.Q(value);
		}
		public void WriteInt(int value) {
			this.Writer.m(value);
		}
		public void WriteChar(char value) {
			this.Writer.d(value);
		}
		public virtual void WriteRaw(string value) {
			this.Writer.F(value);
		}
		public virtual void SetAttributeNameMap(ValueMap map) {
			AttributeNameMap = S(map, ais, CaseInsensitive);
			HasAttributeNameMap = map != null && map.Q() > 0;
		}
		public void SetForceRepeat(bool value) {
			ForceRepeat = value;
		}
		/// <summary>
		/// Any of the four JSON lines names selects StreamBase.Y, and every other string selects
		/// StreamBase.r.
		/// </summary>
		public void SetInputFormat(string format) {
			//the JSON lines formats are read line by line
			if (FormatChecker.t(format, "ldjson") || FormatChecker.t(format, "ndjson") || FormatChecker.t(format, "jsonl") || FormatChecker.t(format, "jsonlines")) {
				InputFormat = StreamBase.Y;
			} else {
				InputFormat = StreamBase.r;
			}
		}
		/// <summary>
		/// Paths already normalised by LoadPaths or SetCustomPath keep their old casing, so this
		/// must be called before those methods.
		/// </summary>
		public virtual void SetCaseInsensitive(bool value) {
			CaseInsensitive = value;
			PathTracker.c(value);
		}
		public void SetCustomPath(string path) {
			// Replaces any earlier custom path, so only one is active at a time.
			this.CustomPaths = new ObjectList();
			this.CustomPaths.Add((object)StreamBase.n(path, CaseInsensitive));
		}
		public virtual void SetUsePageProvider(bool value) {
			UsePageProvider = value;
		}
		public string GetPage() {
			// Stays null until WriteNamedValue sees a value at a custom path.
			string page = PageValue;
			return page;
		}
		public void SetOutputOuterValue(bool value) {
			OutputOuterValue = value;
		}
		public void SetEmitSingleValue(bool value) {
			EmitSingleValue = value;
		}
		public void SetItemCallback(IItemCallback callback) {
			ItemCallback = callback;
		}
		//value
		public virtual void SetValue(string value)
		{
			// After base.Q holds an exception, values are ignored.
			if (base.Q == null) {
				try {
					// The action depends on Parser.I(). With 5 the value is dropped to null. With
					// 2 it goes through StringUtil.NI unless EscapeValues is set. Any other value
					// is kept as given.
					if (Parser.I() == 5) {
						CurrentValue = null;
					} else if (Parser.I() == 2) {
						if (EscapeValues) {
							CurrentValue = value;
						} else {
							CurrentValue = StringUtil.NI(value, true);
						}
					} else {
						CurrentValue = value;
					}
					ArrayPending = false;
				} catch (Exception ex) {
					base.Q = ex;
				}
			}
		}
		public virtual void StartElement(string bracket) {
			if (base.Q == null) {
				ArrayPending = false;
				// An empty name is replaced by the name at the top of the parser stack.
				bracket = this.ResolveName(bracket);
				try {
					if (UsePrefixedPath) {
						WildcardPath = PathTracker.ToString().ToString() + "/*";
					}
					ObjectStarted = false;
					ArrayStarted = false;
					// Brackets do not extend the path. Names are pushed through PathTracker.H, so
					// "{" or "[" tests StartItem against the path of the name that holds it.
					if (bracket.Equals("{")) {
						ObjectStarted = true;
					} else if (bracket.Equals("[")) {
						ArrayStarted = true;
						ArrayPending = true;
					} else {
						PathTracker.H(bracket);
					}
					if (ObjectStarted || ArrayStarted) {
						StartItem(bracket);
					}
					// The callback sees the path after any name has been pushed.
					if (ItemCallback != null) {
						ItemCallback.gI(PathBuilder);
					}
					CurrentValue = null;
				} catch (Exception ex) {
					base.Q = ex;
				}
			}
		}
		public virtual void EndElement(string value)
		{
			if (base.Q == null) {
				// The callback runs before the name is resolved and before the path is popped, so
				// it sees the full path and the pending value.
				if (ItemCallback != null) {
					ItemCallback.gk(PathBuilder, CurrentValue);
				}
				value = this.ResolveName(value);
				bool noName = false;
				// The depth of the element that is ending. Zero marks the outermost level.
				int position = Parser.Z() - 1;
				// This branch handles closing brackets and anything ending at the outermost level.
				// Named values go to the else branch.
				if (value.Equals("}") || value.Equals("]") || position == 0) {
					// An empty array, for example "[]", writes an empty value unless PathTracker.S
					// matches Writer.l() and StreamBase.p fails at this position.
					if (ArrayPending) {
						if (!(PathTracker.S(this.Writer.l()) && !StreamBase.p(Parser, position))) {
							try {
								this.WriteValue("");
							} catch (Exception ex) {
								base.Q = ex;
							}
						}
					}
					// Writer.a() is called when PathTracker.S matches Writer.l() and the bracket
					// is "}" or StreamBase.a fails for this position.
					if (this.Writer.v()) {
						if (PathTracker.S(this.Writer.l()) && (value.Equals("}") || !StreamBase.a(Parser, position))) {
							try {
								this.Writer.a();
								if (ArrayPending && !this.Writer.v() && this.Writer.e() && !StreamBase.p(Parser, position)) {
									this.Writer.G();
								}
							} catch (Exception ex) {
								base.Q = ex;
							}
						}
					}
					ArrayPending = false;
					// At the outermost level, anything still open in Writer is closed with
					// Writer.a(), every row is emitted and the path is popped.
					if (position == 0) {
						try {
							OuterValueEmitted = true;//flagged in the case that a JSON doc has one main bracket, not set in bracket sets
							if (this.Writer.v()) {
								this.Writer.a();
							}
							this.EmitItems();
							PathTracker.v();
						} catch (Exception ex) {
							base.Q = ex;
						}
					}

				} else {
					// noName marks an element whose name is empty.
					if (StringUtil.Gh(value)) {
						noName = true;
					}
					try {
						// A named element is popped without writing anything when Parser.I()
						// returns 0 or 1.
						if (!noName && (Parser.I() == 1 || Parser.I() == 0)) {
							PathTracker.v();
							return;
						}
						// A named element with no scalar value that still matches an item path is
						// opened and closed at once. EmitSingleValue controls whether
						// FinishElement runs first.
						if (CurrentValue == null && !noName && StartItem(this.GetPathSegment(Parser.Z() - 1, null))) {
							if (EmitSingleValue) {
								this.FinishElement();
							}
							this.Writer.a();
							if (!EmitSingleValue && !this.Writer.v()) {
								this.Writer.G();
							}
							PathTracker.v();
							return;
						}
						// Unnamed values can start an item too, unless StreamBase.p holds at this
						// position and Parser.y(position) is non-zero.
						if (noName && !(StreamBase.p(Parser, position) && Parser.y(position) != 0) && StartItem(value)) {
							this.FinishElement();
						}
						this.WriteValue(value);
					} catch (Exception ex) {
						base.Q = ex;
					}
					// An unnamed value whose path length equals Writer.l().Length closes the
					// current entry with Writer.a().
					if (noName && PathTracker.m() == this.Writer.l().Length && !StreamBase.p(Parser, position)) {
						try {
							this.Writer.a();
						} catch (Exception ex) {
							base.Q = ex;
						}
					}
					CurrentValue = null;
					// The path is kept when an unnamed element sits at a "[" level. For an array,
					// only the name that holds it is popped.
					if (!(noName && Parser.d(position).Equals("["))) {
						PathTracker.v();
					}
				}
			}
		}
		public virtual void OnStart() {
		}
		public void OnHeader(int depth, string tag)
		{
		}
		//no sax
		public void OnText(string text) {
		}
		//no sax
		public void OnDocumentType(string type) {
		}
		//no sax
		public void OnFinish() {
		}


		/// <summary>
		/// Returns true when the current path starts an item. Any pending rows are emitted first if
		/// Writer.v() is false. A repeating key is not started again while PathTracker.l matches
		/// Writer.l().
		/// </summary>
		private bool StartItem(string bracket) {
			string path = PathTracker.ToString();
			string key = this.HasRepeatingPaths ? this.GetNameMapKey(path) : null;
			if (this.HasRepeatingPaths && !StringUtil.Gh(key)) {
				if (!PathTracker.l(this.Writer.l(), key)) {
					if (!this.Writer.v()) {
						this.EmitItems();
					}
					if (this.ForceRepeat && !PathTracker.l(this.Writer.l(), key)) {
						this.Writer.v(key);
						TextBuilder repeatPath = new TextBuilder();
						// Rebuilds the concrete path from the parser stack without bracket levels.
						// Segments "data", "[" and "item" give "/data/item".
						for (int i = 0; i < Parser.Z(); i++) {
							string segment = this.GetPathSegment(i, Parser.d(i));
							if (!segment.Equals("[") && !segment.Equals("{")) {
								repeatPath.Pu("/").Pu(segment);
							}
						}
						this.Writer.b(key + "[_repeatpath]", "_repeatpath", repeatPath.ToString());
						this.Writer.b(key + "[_wildcardrepeatpath]", "_wildcardrepeatpath", key);
					} else {
						this.Writer.v(key);
					}
					PathTracker.R(key);
					// Walks back from Parser.Z() - 2 past bracket levels to the closest named
					// ancestor and writes its name as the nameElement.
					if (this.HasAttributeNameMap && AttributeNameMap.ContainsKey((object)key)) {
						int level = Parser.Z() - 2;
						string name = Parser.d(level);
						while (name.Equals("[") || name.Equals("{")) {
							level--;
							name = this.GetPathSegment(level, null);
						}
						this.Writer.b(key + "[nameElement]", (string)AttributeNameMap.S(key), name);
					}
					return true;
				}
			} else {
				// Simple paths need an exact match with the current path. In that case the bracket
				// itself is written under AttributeNameMap.
				if (SimplePaths.Contains((object)path)) {
					if (!this.Writer.v()) {
						this.EmitItems();
					}
					if (this.ForceRepeat && !PathTracker.l(this.Writer.l(), path)) {
						this.Writer.v(path);
						this.Writer.b(path + "[_repeatpath]", "_repeatpath", path);
					} else {
						this.Writer.v(path);
					}
					if (this.HasAttributeNameMap && AttributeNameMap.ContainsKey((object)path)) {
						this.Writer.b(path, (string)AttributeNameMap.S(path), bracket);
					}
					return true;
				}
			}

			return false;
		}
		protected internal virtual void WriteValue(string name) {
			this.WriteNamedValue(name, false);
		}
		/// <summary>
		/// The branches are tried in order: a ValueNameMap entry for the path, then a name/value
		/// pair under AttributeNameMap, and finally a plain value when empty values are allowed and
		/// Writer.v() holds.
		/// </summary>
		protected internal virtual void WriteNamedValue(string name, bool skipEmpty)
		{
			string path = PathTracker.ToString();

			//remember the value of a custom path for the page provider
			if (!(this.PageLoaded || this.CustomPaths.c() <= 0 || !PathTracker.Q(this.CustomPaths, path))) {
				PageValue = CurrentValue;
			}

			if (HasValueNameMap && ValueNameMap.ContainsKey((object)(path))) {
				this.Writer.b(path, (string)ValueNameMap.S(path), CurrentValue);
			} else if (HasAttributeNameMap && PathTracker.K(this.Writer.l(), CaseInsensitive) && AttributeNameMap.ContainsKey((object)(this.Writer.l() + "/" + StreamBase.l))) {
				path = this.Writer.l() + "/" + StreamBase.l;
				bool pushed = false;
				// The repeating path is pushed only for this pair and popped again after it is
				// written.
				if (HasRepeatingPaths && RepeatingPaths.Contains((object)(path))) {
					this.Writer.v(path);
					pushed = true;
				}
				this.Writer.b(path + "[nameElement]", (string)AttributeNameMap.S(path), name);
				// The value for the named pair is written only when a ValueNameMap is set and has
				// an entry for this path.
				if (ValueNameMap != null && ValueNameMap.ContainsKey((object)(path))) {
					this.Writer.b(path, (string)ValueNameMap.S(path), CurrentValue);
				}
				if (pushed) {
					this.Writer.a();
				}
			} else if (this.EmitEmptyValues && !skipEmpty && this.Writer.v()) {
				this.Writer.m(path, CurrentValue);
			}
		}
		protected internal virtual void EmitItems()
		{
			bool emitted = false;
			// LoadPage runs before each item is built, so the page provider receives PageValue
			// before the first push.
			while (this.Writer.e()) {
				LoadPage();
				MelmeTro.RSBItem item = Context.GetOutputItem();
				item.UseVectorItem(true);
				item.SetValues((ArrayList)this.Writer.G());
				item.SetKeyIndex((Hashtable)this.Writer.w());
				emitted = true;
				if (ItemConsumer == null) {
					Context.PushItem();
				} else {
					ItemConsumer.gY(Context);
				}
			}
			//if we found nothing to emit, but there was an outer value, emit that
			if (!emitted && OuterValueEmitted && OutputOuterValue) {
				MelmeTro.RSBItem item = Context.GetOutputItem();
				this.Writer.b("/json/@isoutervalue", "@isoutervalue", "true");
				this.Writer.y();

				item.UseVectorItem(true);
				item.SetKeyIndex((Hashtable)this.Writer.w());
				item.SetValues((ArrayList)this.Writer.G());
				if (ItemConsumer == null) {
					Context.PushItem();
				} else {
					ItemConsumer.gY(Context);
				}
			}
		}
		protected internal string ResolveName(string value) {
			string name;
			//an empty value takes its name from the parser stack
			if (!StringUtil.Gh(value)) {
				name = value;
			} else {
				// Uses the name at the top of the parser stack in place of the empty value.
				name = StreamBase.t(Parser, Parser.Z() - 1, value);
			}
			return name;
		}
		protected internal string GetPathSegment(int level, string name) {
			string segment = StreamBase.t(Parser, level, name);

			return segment;
		}
		protected internal virtual void LoadPage()
		{
			// Runs at most once per stream, and only after PageValue is non-empty. PageLoaded
			// stays set even when UsePageProvider is false.
			if (!this.PageLoaded && !StringUtil.Gh(PageValue)) {
				this.PageLoaded = true;
				if (UsePageProvider) {
					IPageProvider provider = (IPageProvider)Context.GetObject("PAGEPROVIDER");
					provider.DX(StringUtil.EY(PageUrlFormat, PageValue));
				}
			}
		}
		/// <summary>
		/// The first repeating path in list order that matches wins. A path ending in StreamBase.l
		/// must also pass PathTracker.G.
		/// </summary>
		private string GetNameMapKey(string path)//Checks the repeating paths for a match and caches the key found for this path
		{
			string key = null;
			if (this.ResolvedPaths.ContainsKey((object)(path))) {
				key = (string)this.ResolvedPaths.S(path);
			} else {
				for (int i = 0; i < this.RepeatingPaths.c(); i++) {
					if (StringUtil.bi((string)this.RepeatingPaths.c(i), path, true)) {
						if (!((string)this.RepeatingPaths.c(i)).EndsWith(StreamBase.l) || PathTracker.G(path, (string)this.RepeatingPaths.c(i), this.CaseInsensitive)) {
							this.ResolvedPaths.j(path, this.RepeatingPaths.c(i));
							key = (string)this.RepeatingPaths.c(i);
							break;
						}
					}
				}
			}
			return key;
		}

		/// <summary>
		/// Empty hook, called by EndElement just before single-value items are closed.
		/// </summary>
		protected internal virtual void FinishElement()
		{ }

		/// <summary>
		/// The buffer-forwarding methods call the chunk and reset methods directly, with the whole
		/// buffer when no range is given.
		/// </summary>
		public void ParseCharBuffer(char[] buffer)//forwards DOM to SAX equivalent
		{
			ParseChars(buffer, 0, buffer.Length);
		}
		public void ParseCharSegment(char[] buffer, int offset, int length)//forwards DOM to SAX equivalent
		{
			ParseChars(buffer, offset, length);
		}
		//start document
		public void Reset()//forwards DOM to SAX equivalent
		{
			ResetStream();
		}
		//end document
		public void FlushStream()//forwards DOM to SAX equivalent
		{
			Flush();
		}


		/// <summary>
		/// These expose JsonOutputWriter's output format codes under readable names.
		/// </summary>
		public static int LegacyFormat = JsonOutputWriter.alg;
		public static int CompactFormat = JsonOutputWriter.j;
		public static int IndentFormat = JsonOutputWriter.ale;
		public static int StrictFormat = JsonOutputWriter.B;
		public static int JsonLinesFormat = JsonOutputWriter.alf;
	}
}
