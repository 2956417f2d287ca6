using System;

#pragma warning disable CP0003
namespace ProviderMetadata
{
	/// <summary>
	///@exclude
	/// </summary>
	internal class JsonStream : PathHelper, IJsonStreamHandler, IJsonTokenHandler 
	{
		/// <summary>
		/// Tracks the element path as the tokenizer reports it; CurrentPath is a cursor onto this
		/// same stack, so it always shows the live path rather than a snapshot.
		/// </summary>
		protected internal JsonPath PathStack;
		protected internal TextBuilder CurrentPath;
		protected internal ExecutionContext Context;
		protected internal JsonTokenizer Tokenizer;
		protected internal IDocumentSink Sink;
		protected internal ElementMap ScalarValues = null;
		protected internal bool UseNamedValues = true;
		protected internal StringList ElementNames = new StringList();
		protected internal StringList ObjectKeys = new StringList();
		protected internal StringList AdditionalKeys = new StringList();
		protected internal ElementMap NameMap = null;
		private bool OverrideNestedRepeats = false;
		protected internal int InputFormat = 0;
		protected internal bool UnescapeValues = false;
		private IJsonEventListener Listener = null;
		protected internal string PageFormat = "{0}";
		protected internal string RootPath = null;
		protected internal bool AllowPaging = true;
		protected internal bool IgnoreCase = false;
		protected internal bool EmitOuterValue = false;
		protected internal bool EmitElements = true;
		protected internal JsonBuilder Builder = new JsonBuilder();
		protected internal string CurrentValue = null;
		protected internal JsonPathOptions PathOptions = new JsonPathOptions(2, 1);
		protected internal bool HasScalarValues = false;
		protected internal bool HasObjectKeys = false;
		protected internal bool AppendWildcard = false;
		protected internal ElementMap ResolvedNames = new ElementMap();
		private bool HasNameMap = false;
		protected internal string WildcardPath = "";
		protected internal bool PendingValue = false;
		protected internal string NextPageToken = null;
		protected internal bool PageRequested = false;
		protected internal bool RootFlushed = false;
		protected internal bool IsObjectStart = false;
		protected internal bool IsArrayStart = false;

/// <summary>
/// Constructor 
/// </summary>
/// <param name="context">
/// The request context
/// </param>
public JsonStream(ExecutionContext context)
		{
			// Every emitted row is taken from the context, so a stream without one cannot produce
			// output at all.
			if (context == null)
			{
				throw new JsonStreamException("JsonStream", "The context must be specified for JsonStream to create items.");
			}
			Context = context;
			PathStack = new JsonPath(PathOptions);
			CurrentPath = PathStack.GetCursor();
		}

/// <summary>
/// Gets called before parsing begins 
/// </summary>
/// <param name="ignoreList">
/// parent list to evaluate 
/// </param>
public virtual void BeginPaths(ItemList<string> ignoreList)
		{
			// A fresh tokenizer is built on each call, so state from an earlier parse does not
			// carry into this one.
			Tokenizer = new JsonTokenizer(this);
			ConfigureTokenizer();
			// With no paths given, the whole document under /json is treated as the single
			// repeating set.
			if (ignoreList.Size() == 0)
			{
				ElementNames.Add("/json");
			}
			else {
				ItemCursor<string> cursor = ignoreList.Iterator();
				try {
					while (cursor.MoveNext())
					{
						string sExpand = cursor.Current;
						string expandedPath = PathHelper.ExpandPath(sExpand, IgnoreCase);
						// Only a wildcard past the first character marks a repeating object set; a
						// wildcard at index zero, or none, lands in the plain element names.
						if (expandedPath.IndexOf(PathHelper.Wildcard) > 0)
						{
							ObjectKeys.Add(expandedPath);
						}
						else {
							ElementNames.Add(expandedPath);
						}
					}
				}
				finally {
					if (cursor != null)
					{
						cursor.Dispose();
					}
				}
			}

			Builder.Clear();
			// Recomputed here because ObjectKeys may have just been filled and ScalarValues may
			// have been set before this call.
			HasScalarValues = ScalarValues != null && ScalarValues.Size() > 0;
			HasObjectKeys = ObjectKeys != null && ObjectKeys.Size() > 0;
		}

		private void ConfigureTokenizer()
		{
			Tokenizer.SetValidate(false);
			Tokenizer.Config("CacheContent=False");
			Tokenizer.Config("TrackNameStackIndexes=True");
			// The end-element handler reads the depth and the name at that depth, so it relies on
			// the event firing before the tokenizer pops its stack.
			Tokenizer.Config("FireEndElementBeforeStackUpdate=True");
			Tokenizer.Config("Charset=" + DefaultCharset);
			Tokenizer.Config("InputFormat=" + InputFormat);
			// Bracket events make "{" and "[" arrive as element names, which is what the start and
			// end handlers test for.
			Tokenizer.Config("FireEventsOnBrackets=True");
		}

		/// <summary>
		/// Resets our stream 
		/// </summary>
		public void Reset()
		{
			Tokenizer.Reset();
			ConfigureTokenizer();
		}

		/// <summary>
		/// Writes a specified amount of data to the stream
		/// </summary>
		/// <param name="response">
		/// the buffer containing the amount of data to write 
		/// </param>
		/// <param name="offset">
		/// the offset to begin reading from 
		/// </param>
		/// <param name="count">
		/// the amount of characters to write
		/// </param>
		public void Write(char[] response, int offset, int count)
		{
			// An error captured inside an event handler is raised on the next write rather than
			// from within the tokenizer callback.
			ThrowPendingError();
			EnsureOpen();
			try {
				Tokenizer.Input(response, offset, count);
			}
			catch (Exception ex)
			{
				// Parse failures are told apart from other failures by message text, so a change
				// to the tokenizer's wording would send them down the generic path.
				if (StringHelper.GetMessage(ex).Contains("Invalid JSON"))
				{
					throw JsonErrorFactory.Create("500", "{0} Expected json, but could not parse the response.", new object[] { StringHelper.GetMessage(ex) });
				}
				throw new JsonStreamException("500", StringHelper.GetMessage(ex));
			}
		}

		/// <summary>
		/// @exclude
		/// </summary>
		public virtual void Finish()
		{
			Builder.Clear();
			ThrowPendingError();
		}
	
		/// <summary>
		/// Flattening is not supported by this stream.
		/// </summary>
		///  <returns>
		/// hashmap of flatten strings and their locations for easy retrieval 
		/// </returns>
		public virtual KeyedList<string, string> GetFlattenedMap()
		{
			throw new JsonStreamException("JsonStream", "Use JsonStreamFlatten for flattening functionality.");
		}

		/// <summary>
		/// Sets the sink that receives the rows 
		/// </summary>
		public void SetSink(IDocumentSink provider)
		{
			Sink = provider;
		}

		/// <summary>
		/// Sets the map of JSON paths to columns 
		/// </summary>
		/// <param name="map">
		/// JSON path -> SQL Column 
		/// </param>
		public virtual void SetScalarValues(ElementMap map)
		{
			ScalarValues = ExpandMap(map, PathPrefix, IgnoreCase);
			// Tests the map passed in, not the expanded one, so an empty or null argument turns
			// scalar lookups off.
			HasScalarValues = map != null && map.Size() > 0;
		}

		/// <summary>
		/// Appends raw content to the builder 
		/// </summary>
		public virtual void AppendRaw(string content)
		{
			Builder.AppendRaw(content);
		}

		/// <summary>
		/// Sets a map of column overrides for JsonStreamFlatten 
		/// </summary>
		public virtual void SetNameMap(ElementMap map)
		{
			this.NameMap = ExpandMap(map, PathPrefix, IgnoreCase);
			HasNameMap = map != null && map.Size() > 0;
		}
	
		/// <summary>
		/// Sets whether paths ignore case
		/// </summary>
		public virtual void SetIgnoreCase(bool inLevelableMode)
		{
			IgnoreCase = inLevelableMode;
			PathStack.SetIgnoreCase(inLevelableMode);
		}

		/// <summary>
		/// @exclude
		/// <para>Returns the token of the next page.</para>
		/// </summary>
		///  <returns>
		/// string 
		/// </returns>
		public string GetPageToken()
		{
			string content = NextPageToken;
			return content;
		}
		
		/// <summary>
		/// @exclude
		/// <para>Sets the listener for element events</para>
		/// </summary>
		public void SetListener(IJsonEventListener provider)
		{
			Listener = provider;
		}

		/// <summary>
		/// @exclude
		/// <para>Sets the current name associated with the current value. If the value is null, leave it null to keep the outer value intact.</para>
		/// </summary>
		public virtual void HandleValue(string name)
		{
			// Once an error is pending, later events are ignored until the next write or finish
			// raises it.
			if (PendingError != null)
			{
				return;
			}
		   try {
				// Token type 5 gives a null value so the outer value is left intact; type 2 values
				// are unescaped unless UnescapeValues is set.
				if (Tokenizer.GetTokenType() == 5)
				{
					CurrentValue = null;
				}
				else if (Tokenizer.GetTokenType() == 2)
				{
					if (UnescapeValues)
					{
						CurrentValue = name;
					}
					else {
						CurrentValue = StringHelper.Unescape(name, true);
					}
				}
				else {
					CurrentValue = name;
				}
				PendingValue = false;
			}
			catch (Exception ex) {
				PendingError = ex;
			}
		}

		/// <summary>
		/// Called when an element in the JSON is opened 
		/// </summary>
		/// <param name="characters">
		/// the name of the element  
		/// </param>
		public virtual void HandleStartElement(string characters)
		{
			if (PendingError != null)
			{
				return;
			}
		  
			PendingValue = false;
			characters = ResolveCurrentName(characters);

			try {
				if (AppendWildcard)
				{
					WildcardPath = PathStack.ToString() + "/*";
				}

				IsObjectStart = false;
				IsArrayStart = false;
				if (characters.Equals("{"))
				{
					IsObjectStart = true;
					PendingValue = true;
				}
				else if (characters.Equals("["))
				{
					IsArrayStart = true;
					PendingValue = true;
				}
				else {
					// Brackets are never pushed onto the path; only named elements are, so the
					// path reads like "/json/items" and not "/json/[".
					PathStack.Push(characters);
				}
			
				if ((IsObjectStart || IsArrayStart))
				{
					// Only a bracket can open a record, so the record-path check runs just for "{"
					// and "[".
					CheckRecordPath(characters);
				}

				if (Listener != null)
				{
					Listener.OnStartElement(CurrentPath);
				}
				CurrentValue = null;
			}
			catch (Exception ex) {
				PendingError = ex;
			}
		}

		/// <summary>
		/// Called when an element in the JSON is closed 
		/// </summary>
		/// <param name="characters">
		/// the name of the element 
		/// </param>
		public virtual void HandleEndElement(string characters)
		{
			if (PendingError != null)
			{
				return;
			}
		   
			if (Listener != null)
			{
				Listener.OnEndElement(CurrentPath, CurrentValue);
			}

			characters = ResolveCurrentName(characters);
			bool isValue = false;
			// Depth is one-based here; a level of 0 means the outermost element is closing.
			int level = Tokenizer.GetDepth() - 1;
		  
			if (characters.Equals("}") || characters.Equals("]") || level == 0)
			{
				// PendingValue still set means no value arrived between the opening and closing
				// bracket, as with "{}" or "[]".
				if (PendingValue) //empty, i.e. "{}" or "[]" or stemming from flatten
				{
					if (PathStack.IsCurrent(Builder.GetRecordPath()) && !PathHelper.IsArrayLevel(Tokenizer, level)) //key and empty group
					{
						try {
							// An empty group at the record's own path still emits an empty value
							// so its key column exists in the row.
							EmitValue("");
						}
						catch (Exception ex) {
							PendingError = ex;
						}
					}
				}

				if (Builder.InRecord())
				{
					if (PathStack.IsCurrent(Builder.GetRecordPath()) && (characters.Equals("}") || !PathHelper.IsObjectLevel(Tokenizer, level)))
					{
						try {
							Builder.CloseRecord();
							// A repeating row that closed without a value is still taken, so the
							// repeat is not lost when empty columns are discarded.
							if (PendingValue && !Builder.InRecord() && (Builder.HasRows() && !PathHelper.IsArrayLevel(Tokenizer, level))) //Repeating row that got no value. Send the row down.
							{
								Builder.TakeValues();
							}
						}
						catch (Exception ex) {
							PendingError = ex;
						}
					}
				}

				PendingValue = false;
			
				//we need to fire a onendelement for each outer element. Or wheever lvl == 0
				if ((level == 0))
				{

					try {
						// Set before flushing so FlushRecord can tell the root has closed and may
						// add the outer-value row.
						RootFlushed = true;
						if (Builder.InRecord())
						{
							Builder.CloseRecord();
						}

						FlushRecord();
						// Pops the root name, leaving the path stack empty for the next document.
						PathStack.Pop();
					}
					catch (Exception ex) {
						PendingError = ex;
					} 
				 }
			}
			else {//we have value now
				if (StringHelper.IsNullOrEmpty(characters))
				{
					isValue = true;
				}

				try {
					// Token types 0 and 1 close a container with no scalar value, so only the path
					// is popped.
					if (!isValue && (Tokenizer.GetTokenType() == 1 || Tokenizer.GetTokenType() == 0))
					{
						PathStack.Pop();
						return;
					}
					else if (CurrentValue == null && !isValue && CheckRecordPath(GetPathAt(Tokenizer.GetDepth() - 1, null)))
					{ //Get the outer most value if there is one and key is not in keyVals
						if (EmitElements)
						{
							OnFlushBoundary();
						}
						Builder.CloseRecord();
						if (!EmitElements)
						{
							if (!Builder.InRecord()) //When outputting the data, it throws away columns where no value existed. This makes sure the repeats happen where values didn't exist.
							{
								Builder.TakeValues();
							}
						}
						PathStack.Pop();
						return;
					}

					// An array element other than the first does not start a new boundary; it
					// stays in the same repeat.
					if (isValue && !(PathHelper.IsArrayLevel(Tokenizer, level) && Tokenizer.GetNameIndex(level) != 0) && CheckRecordPath(characters))
					{
						OnFlushBoundary();
					}
					EmitValue(characters);
				}
				catch (Exception ex) {
					PendingError = ex;
				}

				// A value at the record's own depth outside an array closes that record straight
				// after it is emitted.
				if (isValue && PathStack.GetLength() == Builder.GetRecordPath().Length && !PathHelper.IsArrayLevel(Tokenizer, level))
				{
					try {
						Builder.CloseRecord();
					}
					catch (Exception ex) {
						PendingError = ex;
					}
				}
				CurrentValue = null;
				// A bare value inside an array leaves the path in place, since nothing was pushed
				// for it.
				if (!isValue || !Tokenizer.GetNameAt(level).Equals("[")) //we don't want the array off the stack for non circle brackets.
				{
					PathStack.Pop();
				}
			}
		}

		/// <inherit />
		public void OnPrimitiveToken(int id, string content)
		{
		}

		/// <inherit />
		public void OnNameToken(string content)
		{
		}

		/// <inherit />
		public void OnStringToken(string content)
		{
		}

		/// <inherit />
		public void OnNullToken()
		{
		}

		/// <inherit />
		public void OnBooleanToken()
		{
		}
		
		/// <summary>
		/// tries to figure out what should be treated as a value and what shouldn't 
		/// </summary>
		private bool CheckRecordPath(string bracketType)
		{ //This method determines whether any attributes Firem was looking for on the current element set has been found.
			// Returns true only when a new repeat starts here, or the path is one of the listed
			// element names.
			string fullPath = PathStack.ToString();
			string foundRepeatPath = (HasObjectKeys ? FindRepeatPath(fullPath) : null); //Search up the tree to see if the current set is a child of a repeateble set.
		
			if (HasObjectKeys && !StringHelper.IsNullOrEmpty(foundRepeatPath)) //We found a repeatable. Record the row and who is repeating. 
			{ 
				// Matching the current record path means this repeat is already open, so nothing
				// new is started.
				if (!JsonPath.PathEquals(Builder.GetRecordPath(), foundRepeatPath))
				{
					// Rows from a closed record are sent out before a new repeat begins, keeping
					// rows in document order.
					if (!Builder.InRecord())
					{
						FlushRecord();
					}
				
					if (OverrideNestedRepeats && !JsonPath.PathEquals(Builder.GetRecordPath(), foundRepeatPath)) //Nested sets of the same name are hard to find because it originally searches up the tree to see if the current set is a child of a repeateble set. So manually override it.
					{
						Builder.BeginRepeat(foundRepeatPath);
						Builder.AddColumn(foundRepeatPath + "[_repeatpath]", "_repeatpath", foundRepeatPath);
					}
					else {
						Builder.BeginRepeat(foundRepeatPath);
					}
					PathStack.MarkRepeat(foundRepeatPath);

					if ((HasNameMap && NameMap.ContainsKey(foundRepeatPath)))
					{
						// Walks up past bracket levels to find the nearest named element, whose
						// name fills the name column.
						int level = Tokenizer.GetDepth() - 2;
						string bType = Tokenizer.GetNameAt(level);
						while (bType.Equals("[") || bType.Equals("{"))
						{
							level--;
							bType = GetPathAt(level, null);
						}

						Builder.AddColumn(foundRepeatPath + "[nameElement]", (string) NameMap.Get(foundRepeatPath), bType);
					}
								  
					return true;
				}
			}
			else if (ElementNames.Contains(fullPath))
			{
				if (!Builder.InRecord())
				{
					FlushRecord();
				}

				if (OverrideNestedRepeats && !JsonPath.PathEquals(Builder.GetRecordPath(), fullPath)) //Nested sets of the same name are hard to find because it originally searches up the tree to see if the current set is a child of a repeateble set. So manually override it.
				{
					Builder.BeginRepeat(fullPath);
					Builder.AddColumn(fullPath + "[_repeatpath]", "_repeatpath", fullPath);
				}
				else {
					Builder.BeginRepeat(fullPath);	
				}
			
				if ((HasNameMap && NameMap.ContainsKey(fullPath)))
				{ 
					Builder.AddColumn(fullPath, (string) NameMap.Get(fullPath), bracketType);
				}
			
				return true;
			}
		
			return false;
		}
		
		/// <summary>
		/// @exclude
		/// <para> Internal Only. Produces a value for Firem to read during CBO. </para>
		/// </summary>
		protected internal virtual void EmitValue(string content)
		{
			EmitNamedValue(content, false);
		}

	 	/// <summary>
		/// @exclude
		/// <para> Internal Only. Produces a value for Firem to read during CBO. </para>
		/// </summary>
		protected internal virtual void EmitNamedValue(string content, bool useOuter)
		{
			string path = PathStack.ToString();
			// The value at RootPath becomes the next-page token, captured only until a page has
			// been requested.
			if ((!PageRequested && !StringHelper.IsNullOrEmpty(RootPath) && JsonPath.PathEquals(RootPath, path)))
			{
				NextPageToken = CurrentValue;
			}
		
			if ((HasScalarValues && ScalarValues.ContainsKey(path)))
			{ //JsonStreamCustom has custom JSON path -> SQL column overrides
				Builder.AddColumn(path, (string) ScalarValues.Get(path), CurrentValue);
			}
			else if ((HasNameMap && JsonPath.IsWildcard(Builder.GetRecordPath(), IgnoreCase) && NameMap.ContainsKey(Builder.GetRecordPath() + "/" + PathHelper.Wildcard)))
			{ //JsonStreamFlatten has column overrides with desired column prepopulated with the value being flattened.
				path = Builder.GetRecordPath() + "/" + PathHelper.Wildcard;
			
				bool remove = false;
				// The subset is opened and closed around these columns only when the wildcard path
				// is a listed repeat path.
				if ((HasObjectKeys && ObjectKeys.Contains(path))) //If the path isn't one of the expanded paths, no subset is created for it.
				{ 
					Builder.BeginRepeat(path);
					remove = true;
				}
			
				Builder.AddColumn(path + "[nameElement]", (string) NameMap.Get(path), content);
				// The value is written only when a scalar map is set and has this path.
				if (ScalarValues != null && ScalarValues.ContainsKey(path))
				{
					Builder.AddColumn(path, (string) ScalarValues.Get(path), CurrentValue);
				}

				if (remove)
				{
					Builder.CloseRecord();
				}
			}
			else {
				// Values outside an open record are not added here.
				if ((UseNamedValues && !(useOuter) && Builder.InRecord()))
				{//byRow and within a row, send a column now instead of setting the memoryview in progess.
					Builder.AddValue(path, CurrentValue);
				}
			}
		}

		/// <summary>
		/// @exclude
		/// <para> Internal Only. Produces a row in the memoryview for Firem. </para>
		/// </summary>
		protected internal virtual void FlushRecord()
		{
			bool flushed = false;
		
			while (Builder.HasRows())
			{
				// The next page is requested before the first row goes out, so paging is set up
				// while rows stream.
				RequestNextPage();
				OperationContext Row = Context.GetRow();
				Row.SetReady(true);
				Row.SetValues(Builder.TakeValues());
				Row.SetPaths(Builder.GetPaths());
				flushed = true;
			
				if (Sink == null)
				{
					Context.PushRow();
				}
				else {
					Sink.Accept(Context);
				}
			}

			// Adds one marker row only when the root closed, no rows were flushed, and
			// EmitOuterValue is on.
			if (!((flushed || !RootFlushed || !EmitOuterValue)))
			{ //Indicates an event where the data only has one outer value without any children. Some drivers/schemas are configured to set these by default
				OperationContext Row = Context.GetRow();
				Builder.AddColumn("/json/@isoutervalue", "@isoutervalue", "true");
				Builder.CommitRow();
				Row.SetReady(true);
				Row.SetPaths(Builder.GetPaths());
				Row.SetValues(Builder.TakeValues());
			 
				if (Sink == null)
				{
					Context.PushRow();
				}
				else {
					Sink.Accept(Context);
				}
			}
		}

		/// <summary>
		/// @exclude
		/// <para> Internal Only. Resolves the name of the current element </para>
		/// </summary>
		protected internal string ResolveCurrentName(string name)
		{
			string bType;
			if ((!StringHelper.IsNullOrEmpty(name)))
			{
				bType = name;
			}
			else {
				// An empty name falls back to the tokenizer's name at the current depth, which may
				// be a bracket.
				bType = PathHelper.GetName(Tokenizer, Tokenizer.GetDepth() - 1, name);
			}

			return bType;
		}

		/// <summary>
		/// @exclude
		/// <para> Internal Only. Returns the bracket type </para>
		/// </summary>
		protected internal string GetPathAt(int level, string name)
		{
			string bType = PathHelper.GetName(Tokenizer, level, name);
			return bType;
		}
		
		/// <summary>
		/// @exclude
		/// Internal only - builds next page using current data  
		/// </summary>
		protected internal void RequestNextPage()
		{
			// Only the first token found triggers a request; later tokens in the same response are
			// ignored once PageRequested is set.
			if ((!PageRequested && !StringHelper.IsNullOrEmpty(NextPageToken)))
			{
				PageRequested = true;

				if ((AllowPaging))
				{
					PageProvider Ele = (PageProvider) Context.GetService("PAGEPROVIDER");
					// PageFormat wraps the token, e.g. "{0}" passes it as is and "page={0}" gives
					// "page=abc" for token "abc".
					Ele.SetNextPage(StringHelper.Format(PageFormat, NextPageToken));
				}
			}
		}

		/// <summary>
		/// @exclude
		/// <para> Internal Only.  Returns the repeating path for a key </para>
		/// </summary>
		private string FindRepeatPath(string key)
		{
			// Results are cached per path, so each path is matched against ObjectKeys at most
			// once.
			if (ResolvedNames.ContainsKey(key))
			{
				return (string) ResolvedNames.Get(key);
			}

			for (int repeatIndex = 0; repeatIndex < ObjectKeys.Size(); repeatIndex++)
			{
				if (StringHelper.PathMatches((string) ObjectKeys.Get(repeatIndex), key, true))
				{
					// A pattern ending in the wildcard counts only for an inner-page match; other
					// wildcard endings do not start a repeat.
					if (!((string) ObjectKeys.Get(repeatIndex)).EndsWith(PathHelper.Wildcard) || JsonPath.IsInnerPage(key, (string) ObjectKeys.Get(repeatIndex), IgnoreCase)) //Check for *, but if its an inner page comparison, * doesn't count as a repeat. I.E. will fire on the page #
					{
						ResolvedNames.Put(key, ObjectKeys.Get(repeatIndex));
						return (string) ObjectKeys.Get(repeatIndex);
					}
				}
			}
		
			return null;
		}

		/// <summary>
		/// @exclude
		/// <para> Internal Only. PreProcess Events, not really used in JsonStream </para>
		/// </summary>
		protected internal virtual void OnFlushBoundary()
		{
		}

		/// <inherit />
		public void WriteAll(char[] content)
		{
			Write(content, 0, content.Length);
		}

		/// <inherit />
		public void WriteRange(char[] content, int offset, int count)
		{
			Write(content, offset, count);
		}

		/// <inherit />
		public void ResetStream()
		{
			Reset();
		}

		/// <inherit />
		public void Complete()
		{
			Finish();
		}
		public static int BufferModeDefault = JsonBuilder.BufferMode;

		public static int ParseModeDefault = JsonBuilder.ParseMode;
	}
}
