/*
 * Writes a readable trace of nested query operations to the standard output stream. Start opens an
 * operation, either as a root or as a child of the current one, with a number that rises on each
 * call. TraceEnd writes the closing line and replaces current with current.j(). Notes,
 * evaluations, parameters and result dumps are written only while an operation is open. All writes
 * happen under one lock shared by every instance, and the stream is opened on the first Start
 * after construction or Reset; NullTraceWriter accepts the same calls and writes nothing.
 */
using System;
using System.IO;

namespace QueryRewriting
{
	/// <summary>
	/// Default tracing class: writes user-readable operation traces to the standard output
	/// </summary>
	internal class SqlTraceWriter : hZP
	{
		/// <summary>
		/// The flag and index are ignored, so this acts like TraceStart.
		/// </summary>
		public void TraceBegin(IStatement statement, string operation, bool flag, int index)
		{
			Start(statement, null, operation);
		} //--- TraceBegin

		public void TraceStart(IStatement statement, string operation)
		{
			Start(statement, null, operation);
		} //--- TraceStart

		/// <summary>
		/// The index is appended to the operation text in the form " (#n)".
		/// </summary>
		public void TraceStartIndexed(IStatement statement, string operation, int index)
		{
			Start(statement, null, operation + " (#" + ImportHelpers.dN(index) + ")");
		} //--- TraceStartIndexed

		public void TraceStart(ConnectionProperty node, string operation)
		{
			Start(null, node, operation);
		} //--- TraceStart

		public void TraceMessage(string message)
		{
			Start(null, null, message);
		} //--- TraceMessage

		/// <summary>
		/// A result dump is written only when a reader is given, no exception occurred, and the
		/// current depth equals dumpLevel, which nothing in this class assigns, so it keeps its
		/// default of 0. The dump reads the reader to its end. WriteSchema and WriteResultSet take
		/// the same lock again, which Monitor allows on the owning thread.
		/// </summary>
		public void TraceEnd(System.Exception exception, EvdeFenReader reader)
		{
			lock(syncRoot)
			{
				if(current == null)
				{
					return;
				}

				if(!(reader == null || exception != null))
				{
					if(exception == null)
					{
						int depth = current.b();
						if(depth == dumpLevel)
						{
							ProcedureInfo[] schema = reader.dH();
							WriteSchema(schema);
							WriteResultSet(reader);
						}
					}
				}
				WriteEnd(exception);
			
				current = current.j();
			}
		} //--- TraceEnd

		/// <summary>
		/// Slice notes use the slice prefix; this overload passes -1 because the slice number is
		/// read only for that kind.
		/// </summary>
		public void TraceNote(string text, hZy kind)
		{
			WriteNote(text, kind, - 1);
		} //--- TraceNote

		public void TraceNote(int slice, string text)
		{
			WriteNote(text, hZy.l, slice);
		} //--- TraceNote

		/// <summary>
		/// When the evaluation has no per-level map, its rI() elements go under a single
		/// "Unsupported" heading; otherwise each level gets its own heading.
		/// </summary>
		public void TraceEvaluation(AhK evaluation, hNl level)
		{
			lock(syncRoot)
			{
				if(current == null)
				{
					return;
				}

				Write(ImportHelpers.PS("Current operation {0}:\r\n\t{1}", new string[] { current.e(), "~ Evaluation result\r\nPushing level: " + level }));
				ContextVariableDictionary<hNl, ItemList<object>> unsupported = evaluation.rl();
				if(unsupported == null)
				{
					Write("\r\nUnsupported");
					WriteElements(evaluation.rI());
				}
				else
				{
					WriteUnsupported(unsupported);
				}
				Write("\r\n\r\n");
			}
		} //--- TraceEvaluation

		/// <summary>
		/// Returns without writing when there are no parameters or no open operation. Entries are
		/// separated by commas, and a null entry leaves an empty slot between two commas.
		/// </summary>
		public void TraceParameters(IStatement statement)
		{
			lock(syncRoot)
			{
				BatchOptions parameters;
				if((parameters = statement.oC()) == null || parameters.U() == 0)
				{
					return;
				}
				if(current == null)
				{
					return;
				}

				Write(ImportHelpers.PS("Current operation {0}:\r\n\t{1}", new string[] { current.e(), "~ Pushed parameters: " }));
				for(int i = 0; i < parameters.U(); i++)
				{
					ParameterDescriptor parameter = parameters.m(i);
					if(i > 0)
					{
						Write(",");
					}
					if(parameter != null)
					{
						Write(parameter.L() + " = " + parameter.w());
					}
				}
				Write("\r\n\r\n");
			}
		} //--- TraceParameters

		/// <summary>
		/// Text goes straight to the stream, so there is nothing to flush and no buffered trace to
		/// return.
		/// </summary>
		public void Flush()
		{
		} //--- Flush

		public string GetTrace()
		{
			return "";
		} //--- GetTrace

		/// <summary>
		/// Clears the stream and the open operation so that the next Start reopens standard output;
		/// operationCount is not reset and keeps rising.
		/// </summary>
		public void Reset()
		{
			lock(syncRoot)
			{
				output = null;
				current = null;
			}
		} //--- Reset
		/// <summary>
		/// With only a statement given, the node comes from its request's parser and stays null if
		/// any link in that chain is missing. The stream is opened before current is set, so output
		/// is never null while an operation is open, which Write depends on.
		/// </summary>
		private void Start(IStatement statement, ConnectionProperty node, string operation)
		{
			if(node == null && statement != null)
			{
				StatementRequest request = statement.oo();
				SqlParser parser = request == null ? null : request.b();
				node = parser == null ? null : parser.w();
			}
			lock(syncRoot)
			{
				if(current == null)
				{
					if(output == null)
					{
						output = Console.OpenStandardOutput();
					}
					current = new hZK(node, operation, ++operationCount);
				}
				else
				{
					current = current.U(node, operation, ++operationCount);
				}
				Write("\r\nNew operation " + current + "\r\n");
			}
		} //--- Start
		/// <summary>
		/// Takes no lock itself; every caller already holds syncRoot and has checked that an
		/// operation is open.
		/// </summary>
		private void Write(string text)
		{
			byte[] bytes = ImportHelpers.@or(text);
			output.Write(bytes, 0, bytes.Length);
		} //--- Write
		/// <summary>
		/// Text rejected by dG is dropped before the lock is taken. The prefix depends on the kind:
		/// "~", "*", "(!!!)" or "(Slice n)", or empty for any other kind, and the note reads as
		/// prefix, space, text.
		/// </summary>
		private void WriteNote(string text, hZy kind, int slice)
		{
			if(ImportHelpers.dG(text))
			{
				return;
			}
			lock(syncRoot)
			{
				if(current == null)
				{
					return;
				}
				if(text != null)
				{
					string prefix = "";
					if(kind.Equals(hZy.UU) || kind.Equals(hZy.N))
					{
						prefix = "~";
					}
					else
					{
						if(kind.Equals(hZy.Alz))
						{
							prefix = "*";
						}
						else
						{
							if(kind.Equals(hZy.B_))
							{
								prefix = "(!!!)";
							}
							else
							{
								if(kind.Equals(hZy.l))
								{
									prefix = "(Slice " + slice + ")";
								}
							}
						}
					}
					string note = ImportHelpers.PS("{0} {1}", new string[] { prefix, text });
					Write(ImportHelpers.PS("Current operation {0}:\r\n\t{1}", new string[] { current.e(), note }) + "\r\n");
				}
			}
		} //--- WriteNote
		/// <summary>
		/// Each distinct element is written once. Types are tested in order and the first match
		/// wins; the markers Ahl.b and Ahl.bup are compared by reference, and any unmatched element
		/// is written through its ToString.
		/// </summary>
		private void WriteElements(ItemList<object> elements)
		{
			if(elements == null || elements.sC() == 0)
			{
				return;
			}
			QueryBuilder builder;
			builder = QueryBuilder.VJ();
			Write("\telements:\r\n");
			System.Collections.Generic.HashSet<object> written;
			written = new System.Collections.Generic.HashSet<object>();
			foreach(object element in elements)
			{
				if(written.Contains(element))
				{
					continue;
				}
				written.Add(element);
				if(element is ComparisonCondition)
				{
					Write("\t\tSqlCriteria: " + builder.bH((ComparisonCondition)element));
				}
				else
				{
					if(element is CompoundCondition)
					{
						Write("\t\tSqlCondition: " + builder.bH((CompoundCondition)element));
					}
					else
					{
						if(element is IItem)
						{
							Write("\t\tSqlColumn: " + builder.bH((IItem)element));
						}
						else
						{
							if(element is ColumnSpec2)
							{
								Write("\t\tSqlTable: " + builder.be((ColumnSpec2)element));
							}
							else
							{
								if(element == Ahl.b)
								{
									Write("\t\tWHERE (partial only)");
								}
								else
								{
									if(element == Ahl.bup)
									{
										Write("\t\tGROUP BY (partial)");
									}
									else
									{
										if(element is AZN)
										{
											Write("\t\tSqlJoin: " + builder.bH(((AZN)element).K()));
										}
										else
										{
											Write("\t\t " + element);
										}
									}
								}
							}
						}
					}
				}
				Write("\r\n");
			}
		} //--- WriteElements
		private void WriteUnsupported(ContextVariableDictionary<hNl, ItemList<object>> unsupported)
		{
			if(unsupported == null || unsupported.kC() == 0)
			{
				return;
			}
			KeyEnumerator keys = unsupported.kt();
			while(keys.If())
			{
				hNl level = (hNl)keys.Iq();
				Write("\r\nUnsupported '" + level + "'");
				WriteElements(unsupported.m(level));
			}
		} //--- WriteUnsupported
		/// <summary>
		/// Writes a single header row numbered #00000, listing each column as two name(info) parts
		/// joined by a dot, between &lt;!-- and --&gt; markers.
		/// </summary>
		private void WriteSchema(ProcedureInfo[] columns)
		{
			lock(syncRoot)
			{
				if(current == null)
				{
					return;
				}
				Write(ImportHelpers.PS("Current operation {0}:\r\n\t{1}", new string[] { current.e(), "~ Intermediate schema\r\n<!--\r\n(header)" }));
				string line = string.Format("#{0:d5} ", 0);
				for(int i = 0; i < columns.Length; i++)
				{
					line = string.Format("{0}| {1}.{2} ", line, columns[i].L() + "(" + columns[i].aC() + ")", columns[i].K() + "(" + columns[i].ar() + ")");
				}
				Write("\r\n" + line);
				Write("\r\n-->\r\n\r\n");
			}
		} //--- WriteSchema
		/// <summary>
		/// Rows are numbered from #00001, with each value after a bar and &lt;NULL&gt; for nulls,
		/// so values 5 and null give "#00001 |5|&lt;NULL&gt;". A read failure is rethrown as a new
		/// exception carrying only the original message, and the closing marker is written either
		/// way.
		/// </summary>
		private void WriteResultSet(EvdeFenReader reader)
		{
			lock(syncRoot)
			{
				if(current == null)
				{
					return;
				}
				ProcedureInfo[] columns;
				columns = reader.dH();
				Write(ImportHelpers.PS("Current operation {0}:\r\n\t{1}", new string[] { current.e(), "~ Intermediate result set\r\n<!--" }));
				try
				{
					for(int row = 0; reader.dI(); )
					{
						string line = string.Format("#{0:d5} ", ++row);
						for(int i = 0; i < columns.Length; i++)
						{
							object value = reader.Mq(i);
							line = string.Format("{0}|{1}", line, value == null ? "<NULL>" : value);
						}
						Write("\r\n" + line);
					}
				}
				catch(System.Exception exception)
				{
					throw new System.Exception("[Tracing info] Getting result set while tracing has been interrupted by exception: " + exception.Message);
				}
				finally
				{
					Write("\r\n-->\r\n\r\n");
				}
			}
		} //--- WriteResultSet
		/// <summary>
		/// The parent is named from current.g(), or the fixed text "parent IDataAccess" at the
		/// root. On an exception its message is used, or its ToString when the message is null.
		/// </summary>
		private void WriteEnd(System.Exception exception)
		{
			if(current == null)
			{
				return;
			}
			hZK parent = current.g();
			string parentName = parent == null ? "parent IDataAccess" : parent.e();
			if(exception == null)
			{
				Write(ImportHelpers.PS("Ended operation {0} (return to {1}): {2}", new string[] { current.e(), parentName, current.w() }));
			}
			else
			{
				Write(ImportHelpers.PS("Exception {0} while ending operation {1} (return to {2}): {3}", new string[] { exception.Message == null ? exception.ToString() : exception.Message, current.e(), parentName, current.w() }));
			}
			Write("\r\n");
		} //--- WriteEnd

		/// <summary>
		/// Innermost open operation. While it is null, notes, evaluations, parameters and TraceEnd
		/// return without writing.
		/// </summary>
		private hZK current;
		private int operationCount;
		private int dumpLevel;
		private Stream output;

		/// <summary>
		/// global static synchronization monitor
		/// </summary>
		private static readonly object syncRoot = new object();

	} //--- SqlTraceWriter

	/// <summary>
	/// Does not perform any tracing
	/// </summary>
	internal class NullTraceWriter : hZP
	{
		/// <summary>
		/// singleton
		/// </summary>
		public static NullTraceWriter GetInstance()
		{
			// Returns the single instance created by the static field initializer.
			return instance;
		} //--- GetInstance()

		/// <summary>
		/// start query operation tracing
		/// </summary>
		public void TraceBegin(IStatement statement, string operation, bool flag, int index)
		{
		} //--- TraceBegin
		/// <summary>
		/// start query operation tracing
		/// </summary>
		public void TraceStart(IStatement statement, string operation)
		{
		} //--- TraceStart
		/// <summary>
		/// start indexed query operation tracing
		/// </summary>
		public void TraceStartIndexed(IStatement statement, string operation, int index)
		{
		} //--- TraceStartIndexed
		/// <summary>
		/// start operation tracing
		/// </summary>
		public void TraceStart(ConnectionProperty node, string operation)
		{
		} //--- TraceStart
		/// <summary>
		/// trace message
		/// </summary>
		public void TraceMessage(string message)
		{
		} //--- TraceMessage
		/// <summary>
		/// end operation
		/// </summary>
		public void TraceEnd(System.Exception exception, EvdeFenReader reader)
		{
		} //--- TraceEnd
		/// <summary>
		/// trace inter-operation message
		/// </summary>
		public void TraceNote(string text, hZy kind)
		{
		} //--- TraceNote
		/// <summary>
		/// print slice number
		/// </summary>
		public void TraceNote(int slice, string text)
		{
		} //--- TraceNote
		/// <summary>
		/// spot passed levels
		/// </summary>
		public void TraceEvaluation(AhK evaluation, hNl level)
		{
		} //--- TraceEvaluation
		/// <summary>
		/// spot parameters
		/// </summary>
		public void TraceParameters(IStatement statement)
		{
		} //--- TraceParameters
		/// <summary>
		/// called at the end of tracing
		/// </summary>
		public void Flush()
		{
		} //--- Flush
		/// <summary>
		/// print trace output string
		/// </summary>
		public string GetTrace()
		{
			return "";
		} //--- GetTrace
		/// <summary>
		/// resets the trace
		/// </summary>
		public void Reset()
		{
		} //--- Reset

		/// <summary>
		/// Avoids excessive static instantiations
		/// </summary>
		private static NullTraceWriter instance = new NullTraceWriter();
	} //--- NullTraceWriter
}
