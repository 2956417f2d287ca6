/*
 * Records query execution as a tree of JSON nodes and turns it into text on demand. The Write*
 * overrides that open events funnel into BeginNodeWithAttributes, which builds the tree on first
 * use and pushes a new node as a child of the current one. WriteError is the matching pop: it adds
 * result schema, exception details and elapsed time, then moves back to the parent. Notes, plan
 * evaluations and parameters attach to whichever node is current and are dropped when none is
 * open. All tree access happens under SyncRoot, and the nested JsonObject and JsonArray classes
 * hold the tree and serialize it.
 */
#pragma warning disable 109
using System;
namespace QueryRewriting
{
    internal class QueryTraceWriter:TraceWriterBase
    {
        /// <summary>
        /// Innermost open node. Its parent chain is the stack of open events, and null means no
        /// event is open, so notes and closings are ignored.
        /// </summary>
        private TraceFrame current;
        /// <summary>
        /// Whole trace document, created lazily by EnsureTree and discarded by Clear.
        /// </summary>
        private JsonObject root;        
        public QueryTraceWriter(int level,string name,bool flag):base(level,name,flag)
        {}                
        /// <summary>
        /// Header nodes get their query resolved from the command, since no DbObject is passed.
        /// </summary>
        protected override void WriteQueryHeader(ISqlContext command,string description,string[] names,string[] values)
		{ BeginNodeWithAttributes(command,null,description,names,values); }		
        protected override void WriteText(ISqlContext command,string description)
        { BeginNode(command,null,description); }		
		/// <summary>
		/// The slice number is stored as formatted text, so slice 2 appears as "slice":"2" in the
		/// output.
		/// </summary>
		protected override void WriteIndexed(ISqlContext command,string description,int slice)
        { BeginNodeWithAttributes(command,null,description,new string[]{"slice"},new string[]{StringUtil.FormatInt(slice)}); }        
        protected override void WriteText(DbObject query,string description)
        { BeginNode(null,query,description); }		
        protected override void WriteMessage(string message)
        { BeginNode(null,null,message); }
		/// <summary>
		/// Closes the current node rather than only reporting errors: it annotates the node and
		/// then pops back to its parent, so each opened node needs one call here to keep the stack
		/// balanced.
		/// </summary>
		protected override void WriteError(Exception error,DataReaderWrapper result)
        {
            lock(SyncRoot)
            {
                if(current == null)
                    return;			
                if(result != null && error == null)
                {
                    // Result set is available without an exception. The node has executed normally.
                    int id = current.Id;
                    if(id == Level)
                    {
                        // Closing node matches the traced level node
                        AttachResultSchema(result);
                    }
                }
                else
                {
                    // Result set is void or comes together with an exception.
                    if(error != null)
                    {
                        // Exception details are attached only when the message text is non-empty;
                        // an exception with an empty message leaves the node unannotated.
                        string message = StringUtil.GetExceptionMessage(error);
                        if(!StringUtil.IsEmpty(message))
                        {
                            // Adding suppressed exception object right into the event node explains the error better
                            JsonObject details = new JsonObject();
                            details.Set("type",error.ToString());
                            details.Set("message",message);
                            current.data.Set("exception",details);
                        }
                    }
                }
                // Elapsed time is written only outside capture mode, and only when the base class
                // supplies non-empty text.
                string elapsed = this.TakeElapsedText();
                if(!StringUtil.IsEmpty(elapsed) && IsNotCapturing())
                {
                    current.data.Set("execution_time",elapsed);
                }                
                // Once the outermost node closes, TimingEnabled turns on, so nodes opened
                // afterwards get the phase "reading result" until Reset turns it off.
                current = current.parent;
                if(current == null)
                {
                    TimingEnabled = true;
                }                                                
            }            
        }		                               
		/// <summary>
		/// Plain notes carry ordinal -1; if the severity passed here is slice, that -1 is what
		/// appears as the ordinal.
		/// </summary>
		protected override void WriteNote(string note,TraceSeverity severity)
        { AddNote(note,severity,-1); }		
		/// <summary>
		/// Ordinal notes always go into the "slice" array of the current node.
		/// </summary>
		protected override void WriteNote(int ordinal,string note)
        { AddNote(note,TraceSeverity.slice,ordinal); }		
        /// <summary>
        /// Appends one evaluation record per call to the current node's "Query_Evaluation_Result"
        /// array, so repeated calls accumulate. A call with no open node or no context adds
        /// nothing.
        /// </summary>
        protected override void WritePlan(EvaluationContext context,QueryItem level)
        {
            lock(SyncRoot)
            {
                if(current == null || context == null)
                    return;				
				JsonObject result = new JsonObject();  				
				result.Set("Pushing_Level",((object)level).ToString());
                JsonArray unsupported = new JsonArray();
                // Without grouping, the flat element list forms a single entry that has no rank.
                LookupTable<QueryItem,ValueList<object>> grouped = context.GetGroupedElements();
                if(grouped == null)
                {
                    ValueList<object> elements = context.GetElements();
                    if(elements != null)
                    {
                        JsonObject entry = new JsonObject();
                        entry.Set("element",DescribeElements(elements,new System.Collections.Generic.HashSet<object>()));
                        unsupported.Add(entry);
                    }
                }
                else
                {
                    // One set is shared across all groups, so an element already listed under an
                    // earlier key is left out of later ones.
                    System.Collections.Generic.HashSet<object> seen = new System.Collections.Generic.HashSet<object>();
                    IStreamSource keys = grouped.GetKeys();                     
                    while(keys.HasNext())
                    {
                        QueryItem key = (QueryItem)keys.Next();						
                        JsonObject entry = new JsonObject();                    
		                // Explain mode omits the rank and keeps only the element descriptions.
		                if(!IsExplain)
		                    entry.Set("rank",((object)key).ToString());		                		                
						entry.Set("element",DescribeElements(grouped.Get(key),seen));
						unsupported.Add(entry);
					}
				}							
				// The key is skipped only when there were no groups and no flat list. An entry is
				// still added when its element array ends up empty.
				if(!unsupported.IsEmpty())
					result.Set("Unsupported_Elements",unsupported);
                JsonArray results = GetOrCreateArray(current.data,"Query_Evaluation_Result");
                results.Add(result);
            }            
        }   
		/// <summary>
		/// Adds each command parameter as a Name/Value pair to the current node's "Parameters"
		/// array, appending on repeated calls. A missing node, command or parameter set, or a count
		/// of zero, adds nothing.
		/// </summary>
		protected override void WriteSummary(ISqlContext command)
		{
			lock(this.SyncRoot)
			{
				if(this.current == null)
					return;
				if(command == null)
					return;
				CommandParameters parameters = command.GetParameters();
                if(parameters == null)
                    return;
                int count = parameters.GetCount();
				if(count == 0)
					return;
				JsonArray list = GetOrCreateArray(this.current.data,"Parameters");
				DbParameter2 parameter = null;
				JsonObject entry = null;
				ListEnumerator<DbParameter2> enumerator = parameters.Enumerate();
				try
				{
					while(enumerator.MoveNext())
					{
						parameter = enumerator.get_Current();
						entry = new JsonObject();
						entry.Set("Name",parameter.GetName());
						// The raw value is stored, so ToJsonValue decides at serialization whether
						// it is written as a number, bool, null or quoted string.
						entry.Set("Value",parameter.GetValue());
						list.Add(entry);
					}                    
				}
				finally
				{
					// The enumerator is disposed even when reading a parameter throws.
					if(enumerator != null)
					{
						((System.IDisposable)enumerator).Dispose();
					}
				}                                
			}			
		}
		/// <summary>
		/// Turns TimingEnabled off, so newly opened nodes are tagged "query execution" again.
		/// </summary>
		public override void Reset()
        { TimingEnabled = false; }

        /// <summary>
        /// Returns an empty string before any node has been opened or after Clear.
        /// </summary>
        public override string GetTraceText()
        {
            string text = "";
            lock(this.SyncRoot)
            {
                if(this.root == null)
                    return text;            
                text = root.ToJson();
                // With a session name, the JSON is written out under that name and read back, and
                // the read-back text is returned. If either step throws, the exception is
                // swallowed and the in-memory JSON is returned instead.
                if(!StringUtil.IsEmpty(SessionName))
                {
                    try
                    {
                        StringUtil.WriteText(text,SessionName,false);
                        text = StringUtil.ReadText(SessionName);
                    }
                    catch(Exception)
                    {}
                }                
            }
            return text;
        }       
        /// <summary>
        /// After this, the next opened node starts a fresh tree and becomes a top-level node.
        /// </summary>
        public override void Clear()
        {
            lock(this.SyncRoot)
            {
                root = null;
                current = null;
            }            
        }        
			
        /// <summary>
        /// Starts building new event tree from the root event node
        /// </summary>
        private void EnsureTree()
        {
            if(root != null)
                return; // tree has been already initialized            
            // Tree gets its root - the top level wrapper
            root = new JsonObject();
            JsonObject top = new JsonObject();
            JsonArray operations = new JsonArray();
            top.Set("op",operations);
            // This gives the output the shape {"<ModeName>":{"op":[...]}}, where the "op" array
            // lists the top-level nodes.
            root.Set(ModeName,top);
			// A new tree always starts with timing off, so its first nodes get the phase "query
			// execution".
			Reset();
        }
        /// <summary>
        /// Adds new node into the event tree and makes it current
        /// </summary>
        private void OpenNode(DbObject query,string description)
        {            
            // Ids come from pre-incrementing Depth: if Depth was 4, the node gets id 5, stored as
            // the string "5" and written quoted.
            int id = ++Depth;
            JsonObject node = new JsonObject();
            node.Set("id",StringUtil.FormatInt(id));
            node.Set("desc",description);
            // The phase depends on TimingEnabled at open time: off gives "query execution", on
            // gives "reading result".
            node.Set("phase",TimingEnabled ? "reading result" : "query execution");
            // The impact attribute is written only while capturing and only when the state differs
            // from DefaultState.
            if(CurrentState != TraceWriterBase.DefaultState && IsCapturing())
            {
                node.Set("impact",((object)CurrentState).ToString());
            }
            if(query != null)
            {
                node.Set("query",query.ToString());
            }            
            TraceFrame frame = new TraceFrame(id,node,current);            
            // Top-level nodes go into the root "op" list. Nested nodes go into the parent's own
            // "op" array, which is created with its first child.
            if(current == null)
            {
                GetRootOperations().Add(node);
            }
            else
            {
                JsonArray operations = GetOrCreateArray(current.data,"op");
                operations.Add(node);
            }                
            current = frame;
        }         
        /// <summary>
        /// Rebuilds the root structure if the ModeName member is missing or its "op" member is not
        /// an array, so a top-level node always has a list to join.
        /// </summary>
        private JsonArray GetRootOperations()
        {            
            JsonObject top = (JsonObject)root.Get(ModeName);
            if(top == null)
            {
				top = new JsonObject();
                top.Set("op",new JsonArray());
                root.Set(ModeName,top);
            }            
            object operations = top.Get("op");
            if(!(operations is JsonArray))
            {
                operations = new JsonArray();
                top.Set("op",operations);
            }            
            JsonArray list = (JsonArray)operations;
			return list;
		}		
        /// <summary>
        /// Creates node as a child for the current node
        /// </summary>
        private void BeginNode(ISqlContext command,DbObject query,string description)
        {            
            BeginNodeWithAttributes(command,query,description,new string[]{},new string[]{});
        }
        /// <summary>
        /// The command is used only to resolve a query when none was given. The lock keeps tree
        /// creation, the push and the attribute writes together as one step for concurrent callers.
        /// </summary>
        private void BeginNodeWithAttributes(ISqlContext command,DbObject query,string description,string[] names,string[] values)
        {
            lock(SyncRoot)
            {
                if(query == null && command != null)
                {
                    query = TraceWriterBase.ResolvePlan(command);
                }                
                EnsureTree();
                OpenNode(query,description);
                // Iteration runs over names, so extra values are ignored, and fewer values than
                // names throws an index exception.
                for(int index = 0;index<names.Length;index++)
                {
                    current.data.Set(names[index],values[index]);
                }
            }            
        }
		/// <summary>
		/// Sorts a note into an array on the current node by severity. Empty notes, a missing node,
		/// and severities other than slice, info, jso, action and warning are dropped.
		/// </summary>
		private void AddNote(string note,TraceSeverity severity,int ordinal)
        {
            if(StringUtil.IsEmpty(note))
                return;
            lock(SyncRoot)
            {
                if(current == null)
                    return;
                if(severity.Equals(TraceSeverity.slice))
                {					
					// Slice notes keep their ordinal: ordinal 3 with note "x" adds
					// {"ordinal":"3","value":"x"}.
					JsonArray slices = GetOrCreateArray(current.data,"slice");
					JsonObject entry = new JsonObject();
					entry.Set("ordinal",StringUtil.FormatInt(ordinal));
					entry.Set("value",note);
					slices.Add(entry);
                }
                else
                {
                    string key = null;
                    // Notes with severity info and jso share the same "info" array.
                    if(severity.Equals(TraceSeverity.info) || severity.Equals(TraceSeverity.jso))
                    {
                        key = "info";					    
                    }else if(severity.Equals(TraceSeverity.action))
                    {
                        key = "action";					    
                    }else if(severity.Equals(TraceSeverity.warning))
                    {				    
                        key = "warning";					    
                    }
                    if(key != null)
                    {
						JsonArray notes = GetOrCreateArray(current.data,key);
						notes.Add(note);
                    }
                }								
			}			
		}		
        /// <summary>
        /// Looks at the result set, converts its metadata into the "Schema" event node attribute
        /// </summary>
        private void AttachResultSchema(DataReaderWrapper result)
        {            
            // Columns are read outside the try, so a failure here propagates unwrapped. Only
            // failures while building and attaching the schema are converted through
            // ExceptionFactory.
            ColumnDescriptor[] columns = result.GetColumns();
			try
			{				
				JsonObject resultSet = new JsonObject();				
				resultSet.Set("Schema",DescribeColumns(columns));				
				current.data.Set("ResultSet",resultSet);
			}
			catch(Exception ex)
			{			
				throw ExceptionFactory.FromError(ex,new EvdeFen.Sql.ErrorRecord(393217,"[Tracing info] Getting result set while tracing has been interrupted by exception."));
			}
        }
        /// <summary>
        /// A null column array yields an empty list, which is written as [].
        /// </summary>
        private JsonArray DescribeColumns(ColumnDescriptor[] columns)
        {            
            JsonArray list = new JsonArray();
            if(columns == null)
                return list;
            for(int i = 0;i<columns.Length;i++)
            {                
                ColumnDescriptor column = columns[i];
                JsonObject entry = new JsonObject();
                entry.Set("TableName",column.GetSchemaName());
				entry.Set("TableAlias",column.GetBaseSchemaName());
				entry.Set("ColumnName",column.GetNativeTypeName());
				entry.Set("ColumnAlias",column.GetBaseColumnName());                
                list.Add(entry);
            }
            return list;
        }
        /// <summary>
        /// Lists each element at most once across the shared seen set and skips those
        /// DescribeObject renders as null. One CodeContext is created per call and reused for every
        /// element.
        /// </summary>
        private JsonArray DescribeElements(ValueList<object> elements,System.Collections.Generic.HashSet<object> seen)
        {                   
            JsonArray list = new JsonArray();
            if(elements == null)
                return list;
            CodeContext context = CodeContext.Create();
            Enumerator2<object> enumerator = elements.GetIterator();
            try
            {
                while(enumerator.MoveNext())
                {
                    object element = enumerator.get_Current();
                    if(seen.Contains(element))
                        continue;
				    // Elements are marked seen before rendering, so one that renders as null is
				    // also skipped in later groups.
				    seen.Add(element);                
                    string sql = DescribeObject(element,context);
                    if(sql == null)
                        continue;
                    JsonObject entry = new JsonObject();
                    entry.Set("SQL",sql);
                    // Explain mode leaves out the raw object text and keeps only the SQL.
                    if(!IsExplain)
                    {
                        entry.Set("Object",element.ToString());
                    }
                    list.Add(entry);
                }
            }
            finally
            {
                if(enumerator != null)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
			return list;
        }
		/// <summary>
		/// Returns the array stored under key. Any non-array value there, or no value, is replaced
		/// with a new empty array.
		/// </summary>
		private static JsonArray GetOrCreateArray(JsonObject owner,string key)
        {            
			object value = owner.Get(key);
			JsonArray list;
            if(value is JsonArray)
            {                
                list = (JsonArray)value;
            }
			else
			{
                list = new JsonArray();
                owner.Set(key,list);
			}
            return list;
		}
        /// <summary>
        /// int, long, double and float are written unquoted with the invariant culture, and bool as
        /// true or false. Everything else except JSON containers becomes an escaped string.
        /// </summary>
        private static string ToJsonValue(object value)
        {            
            // Null becomes the JSON literal null, not an empty quoted string.
            if(value == null)
            {
                return "null";
            }
            if(value is JsonObject)
            {
                return ((JsonObject)value).ToJson();
            }
            if(value is JsonArray)
            {
                return ((JsonArray)value).ToJson();
            }            
            // Numbers use the invariant culture, so the decimal separator is always a dot, and a
            // bool is written in lower case.
            if(value is bool)
            {
                return (bool)value ? "true" : "false";
            }
            // Other numeric types, such as decimal or short, fall through to the quoted-string
            // branch.
            if(value is int || value is long || value is double || value is float)
            {
                return ((IFormattable)value).ToString(null,System.Globalization.CultureInfo.InvariantCulture);
            }            
            else
            {
                // Everything else is treated as a string
                return '"' + EscapeJson(value.ToString()) + '"';
            }
        }
        private static string EscapeJson(string text)
        {
            if(text == null)
                return "";
            TextBuilder builder = new TextBuilder(text.Length + 0x10);
            for(int i = 0;i < text.Length;i++)
            {
                char c = text[i];
                switch(c)
                {
                    case '\\':
                        builder.Append("\\\\");
                        break;
                    case '"':
                        builder.Append("\\\"");
                        break;
                    case '\b':
                        builder.Append("\\b");
                        break;
                    case '\f':
                        builder.Append("\\f");
                        break;
                    case '\n':
                        builder.Append("\\n");
                        break;
                    case '\r':
                        builder.Append("\\r");
                        break;
                    case '\t':
                        builder.Append("\\t");
                        break;
                    default:						
                        // The text from ToHex is left-padded with '0' up to four characters, so a
                        // two-character result gets two leading zeros.
                        if (c < ' ') {
						    string hex = StringUtil.ToHex(c,1,true);
						    builder.Append("\\u");
						    for ( int pad = hex.Length; pad < 4; ++pad ) {
							    builder.Append('0');
						    }
						    builder.Append(hex);
						} else {
							builder.Append(c);
						}
                        break;
                }
            }
            return builder.ToString();			
        }        
        /// <summary>
        /// One open event: its id, the JSON node it writes into, and the enclosing frame that
        /// becomes current when this one closes.
        /// </summary>
        private sealed class TraceFrame
        {            
			internal readonly int Id;
            /// <summary>
            /// Attributes and children nodes
            /// </summary>
			internal readonly JsonObject data;			
			internal readonly TraceFrame parent;            
            internal TraceFrame(int id,JsonObject node,TraceFrame owner)
            {
                Id = id;
				data = node;
				parent = owner;                
            }                                                        
        }
		
        /// <summary>
        /// Items are serialized in insertion order with commas between them. Each item goes through
        /// ToJsonValue, so nested containers are written recursively.
        /// </summary>
        private sealed class JsonArray
        {
            /// <summary>
            /// Virtual implementation of a JSON array as a list of objects (strings, booleans, integers, lists, maps etc.)
            /// </summary>  
            private readonly ValueList<object> items = new ValueList<object>();
            
            /// <summary>
            /// Adds new member at the end of the list
            /// </summary>
            public void Add(object o)
            {
                items.Add(o);
            }
            
            /// <summary>
            /// Checks for the list emptiness
            /// </summary>
            public bool IsEmpty()
            {
                bool empty = items.IsEmpty();
				return empty;
            }                      
            /// <summary>
            /// Serializes the list to the string
            /// </summary>
            public string ToJson()
            {                
                TextBuilder builder = new TextBuilder();
                builder.Append('[');
                for(int i = 0;i < items.Count();i++)
                {
                    if(i > 0)
                    {
                        builder.Append(',');
                    }
                    builder.Append(ToJsonValue(items.Get(i)));
                }
                builder.Append(']');
				string json = builder.ToString();
				return json;
            }
            public JsonArray() {}
        }

        /// <summary>
        /// Keys and values sit in two parallel lists, so the output follows the order in which keys
        /// were first set.
        /// </summary>
        private sealed class JsonObject
        {                                                                    
            /// <summary>
            /// Keys list
            /// </summary>
            private readonly ValueList<string> keys = new ValueList<string>();
            /// <summary>
            /// Values list
            /// </summary>
            private readonly ValueList<object> values = new ValueList<object>();
            
            /// <summary>
            /// Setting an existing key replaces its value in place without moving it; the key
            /// lookup is a linear IndexOf.
            /// </summary>
            public void Set(string key,object o)
            {
                int index = keys.IndexOf(key);
                if(index >= 0)
                {
                    values.Set(index,o);
                }
                else
                {
                    keys.Add(key);
                    values.Add(o);
                }
            }
            /// <summary>
            /// A missing key returns null, the same as a key explicitly set to null.
            /// </summary>
            public object Get(string key)
            {
				int index = keys.IndexOf(key);
                object value = (index >= 0) ? values.Get(index) : null;
				return value;
            }            
            public string ToJson()
            {                
                TextBuilder builder = new TextBuilder();
                builder.Append('{');
                for(int i = 0;i < keys.Count();i++)
                {
                    if(i > 0)
                    {
                        builder.Append(',');
                    }
                    // Keys are escaped with the same rules as string values.
                    builder.Append('"').Append(EscapeJson(keys.Get(i))).Append('"').Append(':');
                    builder.Append(ToJsonValue(values.Get(i)));
                }
                builder.Append('}');				
                string json = builder.ToString();
				return json;
            }
            public JsonObject() {}
        }
    }
}
