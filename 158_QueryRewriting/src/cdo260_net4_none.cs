using System;

#pragma warning disable 1591

namespace QueryRewriting
{
	internal class ConsoleTracer : ErrorSink
	{


		// FIELDS

		/// <summary>Lock shared by all instances.</summary>
		private static readonly object syncRoot = new object();

		/// <summary>Current node of the trace tree, which is made of operation contexts.</summary>
		private TraceNode current;

		/// <summary>Number of operations,
		/// which is also the unique ID of the last operation.</summary>
		private int operationCount;

		/// <summary>Depth of the operations whose result sets are dumped.</summary>
		private int dumpDepth;

		/// <summary>The standard output stream that collects all traces.</summary>
		private System.IO.Stream output;


		// METHODS

		/// <summary>Called by an implementation class when an operation begins.</summary>
		public void WriteEntry(ISqlContext context, string text, bool flag, int index)
		{
			// The flag and index arguments are ignored; only the text becomes the operation
			// description.
			BeginOperation(context, null, text);
		}

		/// <summary>Starts an operation described by the specified category.</summary>
		public void WriteCategory(ISqlContext context, TraceCategory category)
		{
			BeginOperation(context, null, category.GetDescription());
		}

		/// <summary>Starts an operation described by the specified category and number.</summary>
		public void WriteCategoryAt(ISqlContext context, TraceCategory category, int index)
		{
			BeginOperation(context, null, category.GetDescription() + " (#" + StringUtil.FromInt(index) + ")");
		}

		/// <summary>Same as the other WriteCategory method, but attaching
		/// the specified query to the new operation.</summary>
		///
		/// <param name="category">Category describing the interesting event.</param>
		public void WriteCategoryQuery(DbObject query, TraceCategory category)
		{
			BeginOperation(null, query, category.GetDescription());
		}

		/// <summary>Starts an operation described by the specified category.</summary>
		public void Notify(TraceCategory category)
		{
			BeginOperation(null, null, category.GetDescription());
		}

		/// <summary>Called by an implementation class when an
		/// exception is encountered, or when an operation is ended.</summary>
		///
		/// <param name="result">Result set of the operation
		/// or null in case of an exception.</param>
		public void Close(System.Exception error, DataReaderWrapper result)
		{
			// All instances share one static lock, so traces from concurrent instances never
			// interleave within a single write sequence.
			lock (syncRoot)
			{
				// A Close without a matching Begin is ignored rather than popping past the root.
				if (current == null)
				{
					return;
				}
				// The schema and rows are dumped only on success, and only for the operation at
				// the configured dump depth; other depths end without printing the result set.
				if (result != null && error == null && current.GetDepth() == dumpDepth)
				{
					ColumnDescriptor[] columns = result.GetColumns();
					this.WriteSchema(columns);
					this.WriteResultSet(result);
				}
				this.EndOperation(error);
				// Popping after EndOperation keeps the ended operation's depth text in the "Ended
				// operation" line; popping first would report the parent instead.
				current = current.GetParent();
			}
		}

		/// <summary>Called by an implementation class to document a trace message.</summary>
		public void WriteTraceMessage(TraceMessage message, TraceSeverity severity)
		{
			WriteMessage(message.GetText(), severity, -1, message.IsBold());
		}

		/// <summary>Called by an implementation class to document a slice of a SQL soon to be sent.</summary>
		public void WriteOrdinal(int ordinal, string text, bool bold)
		{
			WriteMessage(text, TraceSeverity.Slice, ordinal, bold);
		}

		/// <summary>Called by an implementation class when an evaluation result should be logged.</summary>
		///
		/// <param name="evaluation">Object that contains the unsupported elements of the evaluation.</param>
		/// <param name="pushingLevel">Pushing level of this evaluation.</param>
		public void WriteEvaluation(EvaluationContext evaluation, QueryItem pushingLevel)
		{
			lock (syncRoot)
			{
				if (current == null)
				{
					return;
				}
				string[] values = new string[2];
				values[0] = current.GetDepthText();
				values[1] = "~ Evaluation result\r\nPushing level: " + pushingLevel;
				Write(StringUtil.Format("Current operation {0}:\r\n\t{1}", values));
				LookupTable<QueryItem, ValueList<object>> unsupported = evaluation.GetUnsupportedMap();
				if (unsupported == null)
				{
					Write("\r\nUnsupported");
					WriteElements(evaluation.GetUnsupported());
				}
				else
				{
					this.WriteUnsupported(unsupported);
				}
				Write("\r\n\r\n");
			}
		}

		/// <summary>Called by an implementation class when parameters are pushed onto the query object.</summary>
		public void WriteParameters(ISqlContext context)
		{
			// Parameters are read before taking the lock; an empty or absent parameter list writes
			// nothing at all, not even the header.
			CommandParameters parameters = context.GetParameters();
			if (parameters == null || parameters.Count() == 0)
			{
				return;
			}
			lock (syncRoot)
			{
				if (current == null)
				{
					return;
				}
				string[] values = new string[2];
				values[0] = current.GetDepthText();
				values[1] = "~ Pushed parameters: ";
				Write(StringUtil.Format("Current operation {0}:\r\n\t{1}", values));
				for (int i = 0; i < parameters.Count(); i++)
				{
					DbParameter2 parameter = ((ColumnCollection<DbParameter2>)parameters).GetItem(i);
					// The comma is written for every index after the first even when the parameter
					// is null, so nulls show up as empty slots between commas.
					if (i > 0)
					{
						Write(",");
					}
					if (parameter != null)
					{
						Write(parameter.GetName() + " = " + parameter.GetValueText());
					}
				}
				Write("\r\n\r\n");
			}
		}

		/// <summary>Ignored.</summary>
		public void Reset()
		{
		}

		/// <summary>Returns an empty string.</summary>
		public string GetTraceText()
		{
			string text = "";
			return text;
		}

		/// <summary>Releases the output stream.</summary>
		public void Clear()
		{
			lock (syncRoot)
			{
				output = null;
				current = null;
			}
		}

		/// <summary>Call this method to start a new sub-tree for an operation.</summary>
		///
		/// <param name="text">Text message explaining the operation.</param>
		private void BeginOperation(ISqlContext context, DbObject query, string text)
		{
			// An explicit query takes precedence; the context's query is only looked up when none
			// is given. Any null along options, definition or object leaves the query null.
			if (query == null && context != null)
			{
				IOptions options = context.GetOptions();
				QueryDefinition definition = options == null ? null : options.GetQuery();
				query = definition == null ? null : definition.GetDbObject();
			}
			lock (syncRoot)
			{
				// The first operation after the tree has emptied starts a new root and reopens
				// standard output if Clear released it.
				if (current == null)
				{
					if (output == null)
					{
						output = System.Console.OpenStandardOutput();
					}
					// The counter is incremented before use and is never reset, so IDs keep
					// growing across successive root trees; for example, a second root after three
					// operations gets ID 4.
					current = new TraceNode(query, text, ++operationCount);
				}
				else
				{
					current = current.CreateChild(query, text, ++operationCount);
				}
				Write("\r\nNew operation " + current + "\r\n");
			}
		}

		/// <summary>Writes the specified text to the output stream.</summary>
		private void Write(string text)
		{
			// Write assumes output is set, which holds while a current node exists because
			// BeginOperation opens it; Clear drops both.
			byte[] bytes = StringUtil.ToBytes(text);
			output.Write(bytes, 0, bytes.Length);
		}

		private void WriteMessage(string text, TraceSeverity severity, int slice, bool bold)
		{
			if (StringUtil.IsNullOrEmpty(text))
			{
				return;
			}
			lock (syncRoot)
			{
				if (current == null)
				{
					return;
				}
				// Already guaranteed non-null by the earlier empty check.
				if (text != null)
				{
					string prefix = "";
					// Severities not listed here get an empty prefix, so the message starts with a
					// single space.
					if (severity == TraceSeverity.Info || severity == TraceSeverity.Verbose)
					{
						prefix = "~";
					}
					else if (severity == TraceSeverity.Action)
					{
						prefix = "*";
					}
					else if (severity == TraceSeverity.Warning)
					{
						prefix = "(!!!)";
					}
					else if (severity == TraceSeverity.Slice)
					{
						// For example, slice 2 gives the prefix "(Slice 2)".
						prefix = "(Slice " + slice + ")";
					}
					string[] values = new string[2];
					values[0] = prefix;
					values[1] = text;
					string message = StringUtil.Format("{0} {1}", values);
					values = new string[2];
					values[0] = current.GetDepthText();
					values[1] = message;
					Write(StringUtil.Format("Current operation {0}:\r\n\t{1}", values) + "\r\n");
				}
			}
		}

		/// <summary>Writes the specified elements, each one once.</summary>
		private void WriteElements(ValueList<object> elements)
		{
			if (elements == null || elements.Count() == 0)
			{
				return;
			}
			CodeContext formatter = CodeContext.GetDefault();
			Write("\telements:\r\n");
			// Duplicates are detected with the default equality of the elements, so an element
			// listed twice under one call prints once.
			System.Collections.Generic.HashSet<object> seen = new System.Collections.Generic.HashSet<object>();
			Enumerator2<object> iterator = elements.GetIterator();
			try
			{
				while (iterator.MoveNext())
				{
					object element = iterator.Current;
					if (seen.Contains(element))
					{
						continue;
					}
					seen.Add(element);
					if (element is ComparisonExpression)
					{
						Write("\t\tSqlCriteria: " + formatter.Format((ComparisonExpression)element));
					}
					else if (element is LogicalExpression)
					{
						Write("\t\tSqlCondition: " + formatter.Format((LogicalExpression)element));
					}
					else if (element is NamedReference)
					{
						Write("\t\tSqlColumn: " + formatter.Format((NamedReference)element));
					}
					else if (element is MappingSpec)
					{
						Write("\t\tSqlTable: " + formatter.FormatTable((MappingSpec)element));
					}
					else if (element == NullMarker.Where)
					{
						Write("\t\tWHERE (partial)");
					}
					else if (element == NullMarker.GroupBy)
					{
						Write("\t\tGROUP BY (partial)");
					}
					else if (element is Binding)
					{
						Write("\t\tSqlJoin: " + formatter.Format(((Binding)element).GetCondition()));
					}
					else
					{
						Write("\t\t " + element);
					}
					Write("\r\n");
				}
			}
			finally
			{
				// The enumerator is disposed even when formatting or writing throws.
				if (iterator != null)
				{
					((System.IDisposable)iterator).Dispose();
				}
			}
		}

		/// <summary>Writes the unsupported elements of each query item.</summary>
		private void WriteUnsupported(LookupTable<QueryItem, ValueList<object>> map)
		{
			if (map == null || map.Count() == 0)
			{
				return;
			}
			IStreamSource keys = map.Keys();
			while (keys.MoveNext())
			{
				QueryItem key = (QueryItem)keys.GetCurrent();
				Write("\r\nUnsupported '" + key + "'");
				// Each key gets its own WriteElements call and therefore its own set of seen
				// elements, so an element shared by two keys prints under both.
				WriteElements(map.Get(key));
			}
		}

		/// <summary>Writes the specified column properties.</summary>
		private void WriteSchema(ColumnDescriptor[] columns)
		{
			lock (syncRoot)
			{
				if (current == null)
				{
					return;
				}
				string[] values = new string[2];
				values[0] = current.GetDepthText();
				values[1] = "~ Intermediate schema\r\n<!--\r\n(header)";
				Write(StringUtil.Format("Current operation {0}:\r\n\t{1}", values));
				// The header line uses row number zero so that it lines up with the data rows
				// numbered from one.
				string line = string.Format("#{0:d5} ", 0);
				for (int i = 0; i < columns.Length; i++)
				{
					line = string.Format("{0}| {1}.{2} ", line, columns[i].GetSchemaName() + "(" + columns[i].GetBaseSchemaName() + ")", columns[i].GetNativeTypeName() + "(" + columns[i].GetBaseColumnName() + ")");
				}
				Write("\r\n" + line);
				Write("\r\n-->\r\n\r\n");
			}
		}

		/// <summary>Writes all rows of the specified result set.</summary>
		private void WriteResultSet(DataReaderWrapper result)
		{
			lock (syncRoot)
			{
				if (current == null)
				{
					return;
				}
				ColumnDescriptor[] columns = result.GetColumns();
				string[] values = new string[2];
				values[0] = current.GetDepthText();
				values[1] = "~ Intermediate result set\r\n<!--";
				Write(StringUtil.Format("Current operation {0}:\r\n\t{1}", values));
				try
				{
					try
					{
						int row = 0;
						while (result.Read())
						{
							// Rows are numbered from 1 with five zero-padded digits; for example,
							// the third row starts with "#00003 ".
							string line = string.Format("#{0:d5} ", ++row);
							for (int i = 0; i < columns.Length; i++)
							{
								object value = result.GetValue(i);
								// Only the declared column count is read for each row, and null
								// values print as <NULL>.
								line = string.Format("{0}|{1}", line, value == null ? "<NULL>" : value);
							}
							Write("\r\n" + line);
						}
					}
					catch (System.Exception ex)
					{
						// Any failure while reading is rethrown wrapped with a tracing error
						// record; the finally block still closes the comment block in the output.
						throw ExceptionFactory.Wrap(ex, new EvdeFen.Sql.ErrorRecord(393217, "[Tracing info] Getting result set while tracing has been interrupted by exception."));
					}
				}
				finally
				{
					Write("\r\n-->\r\n\r\n");
				}
			}
		}

		/// <summary>Writes the end of the current operation, or the exception that ended it.</summary>
		private void EndOperation(System.Exception error)
		{
			if (current == null)
			{
				return;
			}
			TraceNode outer = current.GetOuter();
			// Without an outer node the message says control returns to the caller that owns the
			// data access.
			string returnTo = outer == null ? "parent IDataAccess" : outer.GetDepthText();
			string[] values;
			if (error == null)
			{
				values = new string[3];
				values[0] = current.GetDepthText();
				values[1] = returnTo;
				values[2] = current.GetDescription();
				Write(StringUtil.Format("Ended operation {0} (return to {1}): {2}", values));
			}
			else
			{
				values = new string[4];
				// Falls back to the full exception text when there is no message.
				values[0] = (error.Message == null ? error.ToString() : error.Message);
				values[1] = current.GetDepthText();
				values[2] = returnTo;
				values[3] = current.GetDescription();
				Write(StringUtil.Format("Exception {0} while ending operation {1} (return to {2}): {3}", values));
			}
			Write("\r\n");
		}
	}
}

namespace QueryRewriting
{
	internal class NullTracer : ErrorSink
	{


		/// <summary>Shared singleton instance.</summary>
		private static NullTracer instance = new NullTracer();


		/// <summary>Returns a globally accessible singleton instance of
		/// this class. All instances behave in the same way, because this implementation
		/// neither records any information, nor takes any actions at any event.</summary>
		public static NullTracer GetInstance()
		{
			NullTracer result = instance;
			return result;
		}

		/// <summary>Ignored.</summary>
		public void WriteEntry(ISqlContext context, string text, bool flag, int index)
		{
		}

		/// <summary>Ignored.</summary>
		public void WriteCategory(ISqlContext context, TraceCategory category)
		{
		}

		/// <summary>Ignored.</summary>
		public void WriteCategoryAt(ISqlContext context, TraceCategory category, int index)
		{
		}

		/// <summary>Ignored.</summary>
		public void WriteCategoryQuery(DbObject query, TraceCategory category)
		{
		}

		/// <summary>Ignored.</summary>
		public void Notify(TraceCategory category)
		{
		}

		/// <summary>Ignored.</summary>
		public void Close(System.Exception error, DataReaderWrapper result)
		{
		}

		/// <summary>Ignored.</summary>
		public void WriteTraceMessage(TraceMessage message, TraceSeverity severity)
		{
		}

		/// <summary>Ignored.</summary>
		public void WriteOrdinal(int ordinal, string text, bool bold)
		{
		}

		/// <summary>Ignored.</summary>
		public void WriteEvaluation(EvaluationContext evaluation, QueryItem pushingLevel)
		{
		}

		/// <summary>Ignored.</summary>
		public void WriteParameters(ISqlContext context)
		{
		}

		/// <summary>Ignored.</summary>
		public void Reset()
		{
		}

		/// <summary>Returns an empty string.</summary>
		public string GetTraceText()
		{
			string text = "";
			return text;
		}

		/// <summary>Ignored.</summary>
		public void Clear()
		{
		}
	}
}

namespace QueryRewriting
{
	internal class ExplainTracer : TraceWriterBase
	{


		/// <summary>
		/// The root is a synthetic EXPLAIN node that holds the top-level operations; the stack
		/// holds only the open operations beneath it.
		/// </summary>
		private readonly ExplainTracer.OperationNode root = new ExplainTracer.OperationNode();
		private readonly NodeStack<ExplainTracer.OperationNode> stack = new NodeStack<ExplainTracer.OperationNode>();


		/// <summary>The arguments are passed on to the base constructor.</summary>
		public ExplainTracer(int depth, string sessionName, bool timingEnabled) : base(depth, sessionName, timingEnabled)
		{
			root.operation = "EXPLAIN";
		}


		/// <summary>Starts an operation with some name value pairs.</summary>
		protected override void WriteQueryHeader(ISqlContext context, string text, string[] names, string[] values)
		{
			this.StartNode(context, null, text, names, values);
		}

		/// <summary>Starts an operation with some text message.</summary>
		/// <param name="text">Text message describing the event.</param>
		protected override void WriteText(ISqlContext context, string text)
		{
			this.StartNode(context, null, text, null, null);
		}

		/// <summary>Starts an operation for the specified slice.</summary>
		protected override void WriteIndexed(ISqlContext context, string text, int slice)
		{
			string[] names = new string[] { "slice" };
			string[] values = new string[] { StringUtil.FromInt(slice) };
			this.StartNode(context, null, text, names, values);
		}

		/// <summary>Starts an operation for the specified query with some text message.</summary>
		protected override void WriteText(DbObject query, string text)
		{
			this.StartNode(null, query, text, null, null);
		}

		/// <summary>Starts an operation with a simple message.</summary>
		protected override void WriteMessage(string text)
		{
			this.StartNode(null, null, text, null, null);
		}

		/// <summary>Ends the current operation, recording the specified exception if any.</summary>
		///
		/// <param name="result">Result set respectively null in case of an exception.</param>
		protected override void WriteError(System.Exception error, DataReaderWrapper result)
		{
			lock (this.SyncRoot)
			{
				if (stack.Count() == 0)
				{
					return;
				}
				// Errors and timings are recorded on the innermost open operation, which is then
				// popped.
				ExplainTracer.OperationNode node = stack.Peek();
				if (error != null)
				{
					string message = StringUtil.GetMessage(error);
					// An exception whose message is empty is not recorded at all, so its type is
					// also dropped.
					if (!StringUtil.IsNullOrEmpty(message))
					{
						node.exceptionType = error.ToString();
						node.exceptionMessage = message;
					}
				}
				string elapsed = this.TakeElapsedText();
				// The elapsed time is taken even while capturing, so that interval is consumed; it
				// is only stored when not capturing.
				if (!StringUtil.IsNullOrEmpty(elapsed) && IsNotCapturing())
				{
					node.executionTime = elapsed;
				}
				stack.Pop();
				// Once the outermost operation ends, later nodes are labelled as the "reading
				// result" phase until Reset clears the flag.
				if (stack.Count() == 0)
				{
					TimingEnabled = true;
				}
			}
		}

		/// <summary>Adds a note of the specified category to the current operation.</summary>
		///
		/// <param name="text">Text message describing the interesting event.</param>
		protected override void WriteNote(string text, TraceSeverity severity)
		{
			if (StringUtil.IsNullOrEmpty(text))
			{
				return;
			}
			lock (this.SyncRoot)
			{
				if (stack.Count() == 0)
				{
					return;
				}
				ExplainTracer.OperationNode node = stack.Peek();
				// Severities other than these, such as Slice, are dropped here; slices arrive
				// through the indexed overload.
				if (severity == TraceSeverity.Info || severity == TraceSeverity.Verbose)
				{
					node.parameters.Add(text);
				}
				else if (severity == TraceSeverity.Action)
				{
					node.actions.Add(text);
				}
				else if (severity == TraceSeverity.Warning)
				{
					node.warnings.Add(text);
				}
			}
		}

		/// <summary>Adds a slice note to the current operation.</summary>
		protected override void WriteNote(int index, string text)
		{
			if (StringUtil.IsNullOrEmpty(text))
			{
				return;
			}
			lock (this.SyncRoot)
			{
				if (stack.Count() == 0)
				{
					return;
				}
				stack.Peek().slices.Add(text);
			}
		}

		/// <summary>Records the pushing level and the unsupported elements of an evaluation.</summary>
		protected override void WritePlan(EvaluationContext evaluation, QueryItem pushingLevel)
		{
			lock (this.SyncRoot)
			{
				if (stack.Count() == 0)
				{
					return;
				}
				ExplainTracer.OperationNode node = stack.Peek();
				// Assumes a non-null pushing level; a null one throws here.
				node.pushingLevel = pushingLevel.ToString();
				LookupTable<QueryItem, ValueList<object>> map = evaluation.GetUnsupportedMap();
				// Without a per-item map, the flat list is used with its own fresh seen-set.
				if (map == null)
				{
					ValueList<object> elements = evaluation.GetUnsupported();
					if (elements != null)
					{
						AddElements(node, elements, new System.Collections.Generic.HashSet<object>());
					}
					return;
				}
				// One seen-set spans all keys, so an element that appears under several query
				// items is recorded only once for the node, unlike the console trace.
				System.Collections.Generic.HashSet<object> seen = new System.Collections.Generic.HashSet<object>();
				IStreamSource keys = map.Keys();
				while (keys.MoveNext())
				{
					QueryItem key = (QueryItem)keys.GetCurrent();
					AddElements(node, map.Get(key), seen);
				}
			}
		}

		/// <summary>Records the parameters of the specified command.</summary>
		protected override void WriteSummary(ISqlContext context)
		{
			CommandParameters parameters = context == null ? null : context.GetParameters();
			if (parameters == null || parameters.Count() == 0)
			{
				return;
			}
			lock (this.SyncRoot)
			{
				if (stack.Count() == 0)
				{
					return;
				}
				ExplainTracer.OperationNode node = stack.Peek();
				TextBuilder text = new TextBuilder("Parameters").Append(": ");
				for (int i = 0; i < parameters.Count(); i++)
				{
					if (i > 0)
					{
						text.Append(", ");
					}
					DbParameter2 parameter = ((ColumnCollection<DbParameter2>)parameters).GetItem(i);
					if (parameter != null)
					{
						text.Append(parameter.GetName()).Append("=").Append(parameter.GetValueText());
					}
				}
				node.parameters.Add(text.ToString());
			}
		}

		/// <summary>Resets the result-reading flag.</summary>
		public override void Reset()
		{
			TimingEnabled = false;
		}

		/// <summary>Returns a textual representation of the tracing state.</summary>
		public override string GetTraceText()
		{
			string text;
			lock (this.SyncRoot)
			{
				// When the root carries nothing but a single top-level child, that child is
				// rendered directly so the output skips the EXPLAIN wrapper.
				ExplainTracer.OperationNode node = this.CurrentNode();
				text = node == null ? "" : ExplainTracer.TreeRenderer.Render(node);
				if (!StringUtil.IsNullOrEmpty(SessionName))
				{
					// File errors are swallowed so that saving the explain text can never break
					// the query; the text is still returned.
					try
					{
						StringUtil.PrepareFile(SessionName);
						StringUtil.WriteFile(text, SessionName, false);
					}
					catch (System.Exception)
					{
					}
				}
			}
			return text;
		}

		/// <summary>Ignored.</summary>
		public override void Clear()
		{
		}

		/// <summary>Returns the single top-level operation if the root holds nothing else, otherwise the root.</summary>
		protected ExplainTracer.OperationNode CurrentNode()
		{
			ExplainTracer.OperationNode node;
			// The root's slices, elements and error fields are not checked here.
			if (root.children.Count() == 1 && root.parameters.IsEmpty() && root.actions.IsEmpty() && root.warnings.IsEmpty())
			{
				node = root.children.Get(0);
			}
			else
			{
				node = root;
			}
			return node;
		}

		/// <summary>Creates an element and appends it to the tracing state.</summary>
		///
		/// <param name="text">Text message describing the interesting event.</param>
		private void StartNode(ISqlContext context, DbObject query, string text, string[] names, string[] values)
		{
			if (query == null && context != null)
			{
				query = TraceWriterBase.ResolvePlan(context);
			}
			lock (this.SyncRoot)
			{
				ExplainTracer.OperationNode node = new ExplainTracer.OperationNode();
				// IDs come from the base Depth counter and are incremented before use, so the
				// first node is #1.
				node.id = StringUtil.FromInt(++Depth);
				node.operation = text == null ? "" : text;
				// The phase reflects the flag at the moment the node starts, not when it ends.
				node.phase = TimingEnabled ? "reading result" : "query execution";
				// The impact is only shown for a non-default state while capturing.
				if (CurrentState != TraceWriterBase.DefaultState && this.IsCapturing())
				{
					node.impact = CurrentState.ToString();
				}
				if (names != null && values != null)
				{
					// Unequal name and value arrays are paired up to the shorter length; unknown
					// names are ignored, and a repeated name keeps the last value.
					int count = Math.Min(names.Length, values.Length);
					for (int i = 0; i < count; i++)
					{
						string name = names[i];
						string value = values[i];
						if (StringUtil.EqualsIgnoreCase("slice", name))
						{
							node.sliceName = value;
						}
						else if (StringUtil.EqualsIgnoreCase("new_query", name))
						{
							node.newQuery = value;
						}
						else if (StringUtil.EqualsIgnoreCase("instance", name))
						{
							node.instance = value;
						}
					}
				}
				if (query != null)
				{
					node.source = query.ToString();
				}
				// A node is attached to the innermost open operation, or to the root when none is
				// open, and then becomes the open operation itself.
				ExplainTracer.OperationNode parent = stack.Count() == 0 ? root : stack.Peek();
				parent.children.Add(node);
				stack.Push(node);
			}
		}

		private void AddElements(ExplainTracer.OperationNode node, ValueList<object> elements, System.Collections.Generic.HashSet<object> seen)
		{
			if (elements == null)
			{
				return;
			}
			CodeContext formatter = CodeContext.GetDefault();
			Enumerator2<object> iterator = elements.GetIterator();
			try
			{
				while (iterator.MoveNext())
				{
					object element = iterator.Current;
					if (seen.Contains(element))
					{
						continue;
					}
					seen.Add(element);
					// Elements whose description is null are still marked as seen, so they are
					// skipped if they appear again.
					string description = DescribeObject(element, formatter);
					if (description != null)
					{
						node.elements.Add(description);
					}
				}
			}
			finally
			{
				if (iterator != null)
				{
					((System.IDisposable)iterator).Dispose();
				}
			}
		}

		// NESTED TYPES

		/// <summary>Generic container of tracing information.</summary>
		public sealed class OperationNode
		{
			public string id = "";
			public string operation = "";
			public string phase = "";
			public string impact = "";
			public string sliceName = "";
			public string newQuery = "";
			public string instance = "";
			public string source = "";
			public string executionTime = "";
			public string pushingLevel = "";
			public string exceptionType = "";
			public string exceptionMessage = "";
			public readonly ValueList<string> parameters = new ValueList<string>();
			public readonly ValueList<string> actions = new ValueList<string>();
			public readonly ValueList<string> warnings = new ValueList<string>();
			public readonly ValueList<string> slices = new ValueList<string>();
			public readonly ValueList<string> elements = new ValueList<string>();
			public readonly ValueList<ExplainTracer.OperationNode> children = new ValueList<ExplainTracer.OperationNode>();
		}

		/// <summary>Utility class</summary>
		public sealed class TreeRenderer
		{

			public static string Render(ExplainTracer.OperationNode node)
			{
				TextBuilder builder = new TextBuilder();
				RenderNode(builder, node, null, true);
				string text = builder.ToString();
				return text;
			}

			/// <summary>Serialization of the entire state in an (aligned) tree form.</summary>
			/// <param name="indent">Prefix that structures the output in a (tree) form.</param>
			private static void RenderNode(TextBuilder builder, ExplainTracer.OperationNode node, string indent, bool last)
			{
				// The top-level node gets no branch marker; deeper nodes use "`-- " when last
				// among their siblings, otherwise "+-- ".
				string branch = indent == null ? "" : (last ? "`-- " : "+-- ");
				// Below a last sibling the vertical bar is replaced by spaces so that no line
				// continues past the end of the branch.
				string childIndent = indent == null ? "" : indent + (last ? "    " : "|   ");
				builder.Append(indent == null ? "" : indent).Append(branch).Append(FormatHeader(node)).Append("\r\n");
				ValueList<string> lines = GetLines(node);
				int lineCount = lines.Count();
				int childCount = node.children.Count();
				for (int i = 0; i < lineCount; i++)
				{
					// A content line is drawn as the last branch only when the node has no
					// children; otherwise the children follow and the lines keep "+-- ".
					bool lastLine = i == lineCount - 1 && childCount == 0;
					string marker = lastLine ? "`-- " : "+-- ";
					builder.Append(childIndent).Append(marker).Append(lines.Get(i)).Append("\r\n");
				}
				for (int i = 0; i < childCount; i++)
				{
					RenderNode(builder, node.children.Get(i), childIndent, i == childCount - 1);
				}
			}

			/// <summary>Returns the header line of the supplied element.</summary>
			private static string FormatHeader(ExplainTracer.OperationNode node)
			{
				TextBuilder header = new TextBuilder();
				if (!StringUtil.IsNullOrEmpty(node.id))
				{
					header.Append("[#").Append(node.id).Append("] ");
				}
				// A missing operation name is shown as "op".
				header.Append(StringUtil.IsNullOrEmpty(node.operation) ? "op" : node.operation);
				TextBuilder properties = new TextBuilder();
				if (!StringUtil.IsNullOrEmpty(node.impact))
				{
					AppendProperty(properties, "impact", node.impact);
				}
				if (!StringUtil.IsNullOrEmpty(node.phase))
				{
					AppendProperty(properties, "phase", node.phase);
				}
				if (!StringUtil.IsNullOrEmpty(node.sliceName))
				{
					AppendProperty(properties, "slice", node.sliceName);
				}
				// For example, properties impact=X and phase=Y produce the header "[#3] Name
				// (impact=X, phase=Y)".
				if (properties.GetLength() > 0)
				{
					header.Append(" (").Append(properties.ToString()).Append(")");
				}
				string text = header.ToString();
				return text;
			}

			/// <summary>Appends an optional named property, separated by a comma.</summary>
			private static void AppendProperty(TextBuilder builder, string name, string value)
			{
				if (builder.GetLength() > 0)
				{
					builder.Append(", ");
				}
				builder.Append(name).Append("=").Append(value);
			}

			/// <summary>Serialization of the contents of the supplied element except any child elements.</summary>
			private static ValueList<string> GetLines(ExplainTracer.OperationNode node)
			{
				ValueList<string> lines = new ValueList<string>();
				if (!StringUtil.IsNullOrEmpty(node.source))
				{
					lines.Add("query: " + node.source);
				}
				if (!StringUtil.IsNullOrEmpty(node.pushingLevel))
				{
					lines.Add("Pushing_Level: " + node.pushingLevel);
				}
				for (int i = 0; i < node.elements.Count(); i++)
				{
					lines.Add("element: " + node.elements.Get(i));
				}
				for (int i = 0; i < node.parameters.Count(); i++)
				{
					lines.Add("info: " + node.parameters.Get(i));
				}
				for (int i = 0; i < node.actions.Count(); i++)
				{
					lines.Add("action: " + node.actions.Get(i));
				}
				for (int i = 0; i < node.warnings.Count(); i++)
				{
					lines.Add("warning: " + node.warnings.Get(i));
				}
				for (int i = 0; i < node.slices.Count(); i++)
				{
					lines.Add("slice: " + node.slices.Get(i));
				}
				if (!StringUtil.IsNullOrEmpty(node.exceptionMessage))
				{
					// The exception line appears only when a message was recorded; the type comes
					// from the exception's ToString text.
					lines.Add("exception (" + node.exceptionType + "): " + node.exceptionMessage);
				}
				if (!StringUtil.IsNullOrEmpty(node.executionTime))
				{
					lines.Add("execution_time: " + node.executionTime + " ms");
				}
				return lines;
			}
		}
	}
}

namespace QueryRewriting
{
	internal enum TraceSeverity
	{
		Info = 0,
		Action = 1,
		Warning = 2,
		Slice = 3,
		Verbose = 4
	}
}
